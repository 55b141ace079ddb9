/*
 * Maps one <Model> element for XmlSerializer: three string attributes identify the model, and two
 * child elements hold its references and sheets.
 */
using System;
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Model")]
    public class Model
    {
        [XmlAttribute(AttributeName = "Type", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Type { get; set; } = "";

        [XmlAttribute(AttributeName = "ID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ID { get; set; } = "";

        [XmlAttribute(AttributeName = "Name", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name { get; set; } = "";

        /// <summary>
        /// Defaults to an empty wrapper, so a Model read without this element still has a non-null
        /// References.
        /// </summary>
        [XmlElement(ElementName = "References", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ReferencesList References { get; set; } = new ReferencesList();

        [XmlElement(ElementName = "Sheets", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SheetsList Sheets { get; set; } = new SheetsList();
    }
}
