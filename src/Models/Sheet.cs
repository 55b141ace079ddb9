/*
 * Maps one <Sheet> element for XmlSerializer. Unlike Reference, each value is written as a child
 * element rather than an attribute. All properties default to empty strings.
 */
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Sheet")]
    public class Sheet
    {
        /// <summary>
        /// This and ModelName carry no Xml attribute, yet as public read/write properties
        /// XmlSerializer still writes them as elements named after the property.
        /// </summary>
        public string ModelID { get; set; } = "";
        public string ModelName { get; set; } = "";

        [XmlElement(ElementName = "SheetNumber", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SheetNumber { get; set; } = "";

        [XmlElement(ElementName = "SheetSubNumber", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SheetSubNumber { get; set; } = "";

        /// <summary>
        /// The titles are declared 3, 2, 1, and XmlSerializer writes elements in declaration order,
        /// so SheetTitle3 comes first.
        /// </summary>
        [XmlElement(ElementName = "SheetTitle3", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SheetTitle3 { get; set; } = "";

        [XmlElement(ElementName = "SheetTitle2", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SheetTitle2 { get; set; } = "";

        [XmlElement(ElementName = "SheetTitle1", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SheetTitle1 { get; set; } = "";

        [XmlElement(ElementName = "ItemTypeInstanceID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ItemTypeInstanceID { get; set; } = "";

        [XmlElement(ElementName = "ElementID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ElementID { get; set; } = "";

        [XmlElement(ElementName = "CellName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CellName { get; set; } = "";
    }
}
