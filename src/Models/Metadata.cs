/*
 * Maps an XML manifest of files for XmlSerializer. A Files root holds File elements whose
 * attributes record a file's name and relative path, plus its original, exported and imported
 * locations and IDs. Each File also holds a nested Models element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace BranoVex.Models
{
    [XmlRoot(ElementName = "Files")]
    public class FilesList
    {
        /// <summary>
        /// Each entry is written as a File element directly under Files, with no element wrapping
        /// the list.
        /// </summary>
        [XmlElement(ElementName = "File", Form =XmlSchemaForm.Unqualified)]
        public List<File> Files { get; set; } = new List<File>();
    }
    [XmlRoot(ElementName ="File")]
    public class File
    {
        [XmlAttribute(AttributeName = "Name", Form = XmlSchemaForm.Unqualified)]
        public string Name { get; set; } = "";
        [XmlAttribute(AttributeName = "RelPath", Form = XmlSchemaForm.Unqualified)]
        public string RelPath { get; set; } = "";
        /// <summary>
        /// IDs are held as strings and default to "-1", while names and paths default to empty
        /// strings.
        /// </summary>
        [XmlAttribute(AttributeName = "OrgPWFolderID", Form = XmlSchemaForm.Unqualified)]
        public string OrgPWFolderID { get; set; } = "-1";
        [XmlAttribute(AttributeName = "OrgPWDocID", Form = XmlSchemaForm.Unqualified)]
        public string OrgPWDocID { get; set; } = "-1";
        [XmlAttribute(AttributeName = "OrgPath", Form = XmlSchemaForm.Unqualified)]
        public string OrgPath { get; set; } = "";
        [XmlAttribute(AttributeName = "OrgLocalPath", Form = XmlSchemaForm.Unqualified)]
        public string OrgLocalPath { get; set; } = "";
        /// <summary>
        /// Only ExpLocalPath has no initializer, so it stays null until set, and XmlSerializer
        /// writes no attribute for a null string.
        /// </summary>
        [XmlAttribute(AttributeName = "ExpLocalPath", Form = XmlSchemaForm.Unqualified)]
        public string ExpLocalPath { get; set; }
        [XmlAttribute(AttributeName = "ImpPWFolderID", Form = XmlSchemaForm.Unqualified)]
        public string ImpPWFolderID { get; set; } = "-1";
        [XmlAttribute(AttributeName = "ImpPWDocID", Form = XmlSchemaForm.Unqualified)]
        public string ImpPWDocID { get; set; } = "-1";
        [XmlAttribute(AttributeName ="ImpPWPath", Form = XmlSchemaForm.Unqualified)]
        public string ImpPWPath { get; set; } = "";
        [XmlAttribute(AttributeName = "ImpLocalPath", Form = XmlSchemaForm.Unqualified)]
        public string ImpLocalPath { get; set; } = "";
        /// <summary>
        /// Models starts as an empty list, so a newly constructed File never has a null Models.
        /// </summary>
        [XmlElement(ElementName ="Models", Form =XmlSchemaForm.Unqualified)]
        public ModelsList Models { get; set; } = new ModelsList();
    }
}
