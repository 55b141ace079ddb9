/*
 * Root <Models> document; each Model is a repeated <Model> element directly under it, with no
 * extra wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Models")]
    public class ModelsList
    {
        [XmlElement(ElementName = "Model", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<Model> Models { get; set; } = new List<Model>();
    }
}
