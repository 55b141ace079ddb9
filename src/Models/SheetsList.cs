/*
 * Wrapper for <Sheets>; each Sheet is a repeated <Sheet> element directly inside it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Sheets")]
    public class SheetsList
    {
        [XmlElement(ElementName = "Sheet", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<Sheet> Sheets { get; set; } = new List<Sheet>();
    }
}
