/*
 * Its XmlRoot name applies only when it is serialized on its own. Inside Model, the References
 * XmlElement name is used instead, and the children are repeated <Reference> elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "References")]
    public class ReferencesList
    {
        [XmlElement(ElementName = "Reference", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<Reference> References { get; set; } = new List<Reference>();

    }

}
