// Stand-in for the Windows shell's COM interop types (Interop.Shell32), which this machine and its
// registries do not have. Only the members ItemProvider.getTileComments calls. The program never
// gets an object of these types from this stand-in, so getTileComments falls back to an empty
// title and comments, as it does wherever no shell exists.
namespace Shell32
{
    public interface Folder
    {
        FolderItem ParseName(string name);

        string GetDetailsOf(object item, int column);
    }

    public interface FolderItem
    {
    }
}
