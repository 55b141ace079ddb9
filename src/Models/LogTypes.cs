/*
 * The four kinds of entry that the results log can hold.
 */
namespace BranoVex.Models
{
    public enum LogTypes
    {
        Message,
        Warning,
        Error,
        Success
    }
}
