/*
 * Three kinds of user that the program can tell apart.
 */
namespace BranoVex.Globals
{
    public enum UserTypes
    {
        IxletecDOTInternalAdmin,
        IxletecDOTInternal,
        ExternaltoNorleLor
    }
}
