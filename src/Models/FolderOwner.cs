/*
 * Holds a folder owner's short name, which is empty rather than null by default.
 */
namespace BranoVex.Models
{
    public class FolderOwner
    {
        public string OwnerShortName { get; set; } = "";
    }
}
