/*
 * Describes one file of an import: its extension and type, category, titles, comments and
 * descriptions, its ProjectWise folder, document and path fields, and whether it was created or
 * already existed. It also holds the references, broken and missing references, models and sheets
 * recorded for it. Every list starts empty rather than null, so callers can add to or loop over
 * them at once.
 */
using System.Collections.Generic;

namespace BranoVex.Models
{
    public class FileItem : Item
    {
        public string fileExtention { get; set; }
        /// <summary>
        /// Until it is set, this is Misc, the first FileTypes value.
        /// </summary>
        public FileTypes fileType { get; set; }
        public string Category { get; set; }
        public string Discipline { get; set; }
        public string FileTitle { get; set; }
        public string FileComments { get; set; }
        public string Desc { get; set; }
        public string xmlDesc { get; set; }
        public bool fullyLoaded { get; set; }

        /// <summary>
        /// Plain ints, so an unset id reads as 0.
        /// </summary>
        public int PWFolderID { get; set; }
        public int PWDocID { get; set; }
        public string PWDocDesc { get; set; }
        public string PWRootFolderName { get; set; }
        public string PWRelPath { get; set; }
        public bool isCreated { get; set; }
        public bool alreadyExists { get; set; }

        public List<Reference> References { get; set; } = new List<Reference>();
        public List<Reference> BrokenReferences { get; set; } = new List<Reference>();
        public List<Reference> MissingReferences { get; set; } = new List<Reference>();
        public List<Model> Models { get; set; } = new List<Model>();
        public List<SheetInfo> SheetsInfo { get; set; } = new List<SheetInfo>();

        public string SheetNum { get; set; }
        public string SheetSubNum { get; set; }
        public string SheetTitle { get; set; }
    }
}
