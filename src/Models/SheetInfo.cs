/*
 * One sheet recorded for a file. It holds the ids of its element, item type instance and model,
 * the model name, the sheet number and sub-number as text and as ints, and three title lines.
 */
namespace BranoVex.Models
{
    public class SheetInfo
    {
        public string CellName { get; set; }
        public string ElementID { get; set; }
        public string ItemTypeInstanceID { get; set; }
        public string ModelID { get; set; }
        public string ModelName { get; set; }
        public string SheetNumber { get; set; }
        public string SheetSubNumber { get; set; }
        public string SheetTitle1 { get; set; }
        public string SheetTitle2 { get; set; }
        public string SheetTitle3 { get; set; }
        public int SheetNumberINT { get; set; }
        public int SheetSubNumberINT { get; set; }
    }
}
