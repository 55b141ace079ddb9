/*
 * Holds an item's name and its relative, full and local path strings.
 */
namespace BranoVex.Models
{
    public class Item
    {
        public string Name { get; set; }
        public string RelPath { get; set; }
        public string FullPath { get; set; }
        public string LocalPath { get; set; }
    }
}
