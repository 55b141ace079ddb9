/*
 * Maps one <Reference> element for XmlSerializer. It links a parent model to a referenced model or
 * file, with every value held as a string attribute. Each property defaults to a non-null string,
 * so the serializer writes every attribute even when it is empty.
 */
using System.Xml.Serialization;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Reference")]
    public class Reference
    {
        /// <summary>
        /// Org, Exp and Imp prefixes hold three parallel versions of the parent's relative path.
        /// The same three-way split repeats for RefRelPath and PortableName below.
        /// </summary>
        [XmlAttribute(AttributeName = "OrgParentRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OrgParentRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "ExpParentRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpParentRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "ImpParentRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ImpParentRelPath { get; set; } = "";

        /// <summary>
        /// Parent identity is kept as ID, name and type strings, matching the ID, Name and Type
        /// attributes of Model.
        /// </summary>
        [XmlAttribute(AttributeName = "ParentModelID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParentModelID { get; set; } = "";

        [XmlAttribute(AttributeName = "ParentModelName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParentModelName { get; set; } = "";

        [XmlAttribute(AttributeName = "ParentModelType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParentModelType { get; set; } = "";

        /// <summary>
        /// Held as attribute text rather than bool, so callers compare strings. It is the only
        /// property here whose default is not empty.
        /// </summary>
        [XmlAttribute(AttributeName = "isFixable", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string isFixable { get; set; } = "false";

        /// <summary>
        /// This and missingFile default to empty strings, which serialize as empty attributes, not
        /// absent ones.
        /// </summary>
        [XmlAttribute(AttributeName = "missingModel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string missingModel { get; set; } = "";

        [XmlAttribute(AttributeName = "missingFile", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string missingFile { get; set; } = "";

        [XmlAttribute(AttributeName = "OrgRefRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OrgRefRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "ExpRefRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpRefRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "ImpRefRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ImpRefRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "RefFileName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefFileName { get; set; } = "";

        [XmlAttribute(AttributeName = "RefModelName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefModelName { get; set; } = "";

        [XmlAttribute(AttributeName = "RefModelID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefModelID { get; set; } = "";

        [XmlAttribute(AttributeName = "LogicalName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LogicalName { get; set; } = "";

        [XmlAttribute(AttributeName = "OrgPortableName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OrgPortableName { get; set; } = "";

        [XmlAttribute(AttributeName = "ExpPortableName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpPortableName { get; set; } = "";

        [XmlAttribute(AttributeName = "ImpPortableName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ImpPortableName { get; set; } = "";

        /// <summary>
        /// Stored separately from RefFileName; this class does not derive either value from the
        /// other.
        /// </summary>
        [XmlAttribute(AttributeName = "RefFullFileName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefFullFileName { get; set; } = "";

        /// <summary>
        /// The masterRef and child groups are plain strings with no validation here. Any numeric or
        /// ID meaning must be parsed by the caller.
        /// </summary>
        [XmlAttribute(AttributeName = "masterRefModelID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string masterRefModelID { get; set; } = "";

        [XmlAttribute(AttributeName = "masterRefElementID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string masterRefElementID { get; set; } = "";

        [XmlAttribute(AttributeName = "masterRefNestDepth", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string masterRefNestDepth { get; set; } = "";

        [XmlAttribute(AttributeName = "childRelPath", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string childRelPath { get; set; } = "";

        [XmlAttribute(AttributeName = "childFolderID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string childFolderID { get; set; } = "";

        [XmlAttribute(AttributeName = "childDocID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string childDocID { get; set; } = "";

        [XmlAttribute(AttributeName = "childFileName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string childFileName { get; set; } = "";

        [XmlAttribute(AttributeName = "childModelID", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string childModelID { get; set; } = "";

        /// <summary>
        /// Kept as raw strings, so nothing in this class limits their values.
        /// </summary>
        [XmlAttribute(AttributeName = "RefType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefType { get; set; } = "";

        [XmlAttribute(AttributeName = "RefFlags", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefFlags { get; set; } = "";

    }
}
