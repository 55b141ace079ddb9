/*
 * Builds trees of folder and file items and classifies each file for display. The items come
 * either from a local directory or from a document-management store reached through PWWrappers.
 * GetItems and GetPWItems both list a level's subfolders first, recursing into each, and then its
 * files. Both derive a path relative to a project root and take the first two segments of that
 * path as Category and Discipline. File type comes from the extension and from keywords in the
 * path. XML files are opened and inspected by checkXMLFile, and local files also get a title and
 * comments from the Windows shell via getTileComments.
 */
using ODOTPWWrappers;
using Shell32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace BranoVex.Models
{
    public static class ItemProvider
    {
        /// <summary>
        /// Property and setting IDs passed to the PWWrappers document and user-setting calls; the
        /// filename, GUID and copy-out IDs are internal so other code in the assembly can use the
        /// same values.
        /// </summary>
        private const int DocPropID = 1;
        private const int DocPropDeletedFlag = 18;
        internal const int DocPropFilename = 21;
        private const int DocPropDescription = 22;
        internal const int DocPropGuid = 47;
        internal const int UserSettingCopyOutForEdit = 151;

        /// <summary>
        /// Returns one level of items for path: every subdirectory as a FolderItem whose Items come
        /// from a recursive call, then every file as a FileItem. pidfolderPath is the project root;
        /// paths that do not contain it keep an empty RelPath, Category and Discipline. A missing
        /// or unreadable directory throws from GetDirectories or GetFiles and is not caught here.
        /// </summary>
        public static ObservableCollection<Item> GetItems(string path, string pidfolderPath)
        {
            ObservableCollection<Item> re = new ObservableCollection<Item>();
            DirectoryInfo dir = new DirectoryInfo(path);
            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                // The trailing backslash gives folder paths the same shape as a root ending in
                // one, e.g. C:\Proj\ABC becomes C:\Proj\ABC\.
                string fullpath = subDir.FullName + "\\";
                string relpath = "";
                // Containment is tested case-insensitively, then the root's character count is cut
                // from the front; with root C:\Proj\ (8 chars) and C:\Proj\ABC\ this gives ABC\.
                if (fullpath.ToUpper().Contains(pidfolderPath.ToUpper()))
                {
                    //This handles case issues with the path, if they changed on us
                    relpath = fullpath.Remove(0, pidfolderPath.Count());
                }

                // Recursion is depth-first, so a whole subtree is read before the next sibling
                // folder or any file of this level.
                FolderItem tmp1 = new FolderItem { Name = subDir.Name, FullPath = fullpath, RelPath = relpath, LocalPath = fullpath, Items = GetItems(subDir.FullName, pidfolderPath) };
                re.Add(tmp1);
            }
            foreach (FileInfo f in dir.GetFiles())
            {
                string fullpath = f.FullName;
                string relpath = "";
                string ProCode = "";
                string SOLRIMEXCode = "";
                if (f.FullName.ToUpper().Contains(pidfolderPath.ToUpper()))
                {
                    //This handles case issues with the path, if they changed on us
                    relpath = f.FullName.Remove(0, pidfolderPath.Count());
                    // Example: root C:\Proj\ and file C:\Proj\ABC\12-SURVEY\a.dgn give relpath
                    // ABC\12-SURVEY\a.dgn, Category ABC and Discipline 12-SURVEY; a file directly
                    // under the root gives Category a.dgn and an empty Discipline.
                    string[] splitPath = relpath.Split('\\');
                    if (splitPath.Count() > 0)
                    {
                        ProCode = splitPath[0];
                    }
                    if (splitPath.Count() > 1)
                    {
                        SOLRIMEXCode = splitPath[1];
                    }
                }
                // GetExtension keeps the dot, e.g. .dgn, and returns an empty string for a name
                // without one, which then falls to the final else branch.
                var extens = Path.GetExtension(f.Name);

                string fileTitle = "", fileComments = "";
                // Shell lookup errors are handled inside getTileComments, leaving both strings
                // empty, so the listing goes on.
                getTileComments(f.FullName, out fileTitle, out fileComments);
                // Title and comments joined by a space, so Desc is a single space when neither is
                // found.
                string desc = fileTitle + " " + fileComments;

                string xmlDesc = "";

                Boolean dataLoaded = false;
                FileTypes ftype = FileTypes.Misc;
                // Extensions are compared upper-cased, so .dwg and .DWG match alike. DGN and DWG
                // files keep fullyLoaded false. BASEMAPS in the relative path makes a basemap,
                // with -SURVEY picking the field-book kind; SHEETS makes a sheet, and anything
                // else stays Misc.
                if (extens.ToUpper() == ".DGN" || extens.ToUpper() == ".DWG")
                {
                    if (extens.ToUpper() == ".DGN")
                    {
                        dataLoaded = false;
                    }
                    if (relpath.ToUpper().Contains("BASEMAPS"))
                    {
                        if (relpath.ToUpper().Contains("-SURVEY"))
                        {
                            ftype = FileTypes.Basemap_FieldBook;
                        }
                        else
                        {
                            ftype = FileTypes.Basemap;
                        }
                    }
                    else if (relpath.ToUpper().Contains("SHEETS"))
                    {
                        ftype = FileTypes.Sheet;
                    }

                }
                else if (extens.ToUpper() == ".XML")
                {
                    // A file that does not parse is listed as plain XML (see checkXMLFile).
                    ftype = checkXMLFile(f.FullName, out xmlDesc);
                    dataLoaded = true;
                }
                else
                {
                    // Other files count as fully loaded at once and are typed by keyword in the
                    // relative path, -SURVEY taking precedence over -ENGINEERING; a file outside
                    // the root has an empty relpath and so is Misc.
                    dataLoaded = true;
                    if (relpath.ToUpper().Contains("-SURVEY"))
                    {
                        ftype = FileTypes.SurvData;
                    }
                    else if (relpath.ToUpper().Contains("-ENGINEERING"))
                    {
                        ftype = FileTypes.EngData;
                    }
                    else
                    {
                        ftype = FileTypes.Misc;
                    }
                }

                // For local items FullPath and LocalPath hold the same disk path; the PW folder
                // and document IDs are not set here.
                FileItem fi = new FileItem
                {
                    Name = f.Name,
                    FullPath = f.FullName,
                    RelPath = relpath,
                    LocalPath = f.FullName,
                    fileExtention = extens,
                    fileType = ftype,
                    Category = ProCode,
                    Discipline = SOLRIMEXCode,
                    FileTitle = fileTitle,
                    FileComments = fileComments,
                    Desc = desc,
                    xmlDesc = xmlDesc,
                    fullyLoaded = dataLoaded
                };
                re.Add(fi);
            }
            return re;
        }
        /// <summary>
        /// Store-side counterpart of GetItems. It lists the children of FolderID in the same shape:
        /// subfolders first with recursive Items, then documents. Items carry PWFolderID and
        /// PWDocID and an empty LocalPath. Paths are requested with backslash delimiters so the
        /// same pidfolderPath prefix logic applies to them.
        /// </summary>
        public static ObservableCollection<Item> GetPWItems(int FolderID, string pidfolderPath)
        {
            ObservableCollection<Item> re = new ObservableCollection<Item>();
            //Folders first
            IntPtr subfolders = PWWrappers.aaApi_SelectProjectDataBufferChilds2(FolderID, false);
            int subfolderCount = PWWrappers.aaApi_DmsDataBufferGetCount(subfolders);
            if (subfolderCount > 0)
            {
                for (int i = 0; i <= subfolderCount - 1; i++)
                {
                    // Row i of the buffer gives the child folder's ID and name.
                    int subID = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subfolders, (int)ProjectNumericProperties.PROJECTID, i);
                    string subName = PWWrappers.aaApi_DmsDataBufferGetStringProperty(subfolders, (int)ProjectStringProperties.PROJECTNAME, i);
                    char delim = '\\';
                    var latestPath = new System.Text.StringBuilder(1024);
                    // The path is written into a 1024-character StringBuilder whose capacity is
                    // passed as the size. A trailing backslash is then added, as for local folders
                    // in GetItems.
                    PWWrappers.aaApi_GetProjectNamePath2(subID, false, delim, latestPath, 1024);
                    string fullpath = latestPath.ToString() + "\\";
                    string relpath = "";
                    if (fullpath.ToUpper().Contains(pidfolderPath.ToUpper()))
                    {
                        //This handles case issues with the path, if they changed on us
                        relpath = fullpath.Remove(0, pidfolderPath.Count());
                    }
                    FolderItem tmp1 = new FolderItem { Name = subName, FullPath = fullpath, RelPath = relpath, LocalPath = "", PWFolderID = subID, Items = GetPWItems(subID, pidfolderPath) };
                    re.Add(tmp1);
                }
            }

            // A failure while freeing the buffer is ignored, so the document listing below still
            // runs.
            try
            {
                PWWrappers.aaApi_DmsDataBufferFree(subfolders);
            }
            catch (Exception)
            {
                //do nothing
            }
            // Subfolder recursion has already finished above, so no nested select runs between
            // this select and the index-based document reads in the loop.
            int docscount = PWWrappers.aaApi_SelectDocumentsByProjectId(FolderID);
            if (docscount > 0)
            {
                for (int i = 0; i <= docscount - 1; i++)
                {
                    // Documents with a nonzero deleted flag are skipped. For the rest, ID and GUID
                    // are read; the GUID is what selects the document's attribute values.
                    int deleted = PWWrappers.aaApi_GetDocumentNumericProperty(DocPropDeletedFlag, i);
                    if (deleted == 0)
                    {
                        int docID = PWWrappers.aaApi_GetDocumentNumericProperty(DocPropID, i);
                        Guid docGuid = PWWrappers.aaApi_GetDocumentGuidProperty(DocPropGuid, i);
                        IntPtr props = PWWrappers.aaApi_PropValueDataBufferSelectByDoc(docGuid);
                        string fileTitle = "";
                        string fileComments = "";
                        int propCount = PWWrappers.aaApi_DmsDataBufferGetCount(props);
                        bool TitleFound = false; bool CommentsFound = false;
                        //loop to get the File Title and Comments properties.
                        for (int i2 = 0; i2 < propCount; i2++)
                        {
                            // Each row's numeric column 2 is compared with 8 for the title and 11
                            // for the comments, and the text is read from column 4. The loop stops
                            // once both are seen; a repeat of one before that overwrites the
                            // earlier value.
                            int propID = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(props, 2, i2);
                            if (propID == 8)
                            {
                                fileTitle = PWWrappers.aaApi_DmsDataBufferGetStringProperty(props, 4, i2); TitleFound = true;
                            }
                            else if (propID == 11)
                            {
                                fileComments = PWWrappers.aaApi_DmsDataBufferGetStringProperty(props, 4, i2); CommentsFound = true;
                            }
                            if (TitleFound && CommentsFound)
                            {
                                break;
                            }
                        }

                        // The attribute buffer is released before the document path and type work
                        // below.
                        PWWrappers.aaApi_DmsDataBufferFree(props);
                        string filename = PWWrappers.aaApi_GetDocumentStringProperty(DocPropFilename, i);
                        // Documents with a null or empty file name are left out of the list
                        // entirely.
                        if (filename != null && filename != "")
                        {
                            string description = PWWrappers.aaApi_GetDocumentStringProperty(DocPropDescription, i);
                            var extens = Path.GetExtension(filename);
                            char delim = '\\';
                            var latestPath = new System.Text.StringBuilder(1024);
                            // No trailing backslash is added here, unlike the folder path above.
                            PWWrappers.aaApi_GetDocumentNamePath2(FolderID, docID, false, delim, latestPath, 1024);
                            string fullpath = latestPath.ToString();

                            string relpath = "";
                            string ProCode = "";
                            string SOLRIMEXCode = "";
                            if (fullpath.ToUpper().Contains(pidfolderPath.ToUpper()))
                            {
                                //This handles case issues with the path, if they changed on us
                                relpath = fullpath.Remove(0, pidfolderPath.Count());
                                string[] splitPath = relpath.Split('\\');
                                if (splitPath.Count() > 0)
                                {
                                    ProCode = splitPath[0];
                                }
                                if (splitPath.Count() > 1)
                                {
                                    SOLRIMEXCode = splitPath[1];
                                }
                            }
                            string xmlDesc = "";

                            Boolean dataLoaded = false;
                            FileTypes ftype = FileTypes.Misc;
                            if (extens.ToUpper() == ".DGN" || extens.ToUpper() == ".DWG")
                            {
                                if (extens.ToUpper() == ".DGN")
                                {
                                    dataLoaded = false;
                                }
                                // Keywords here are searched in the full path, not the relative
                                // path as in GetItems. A root or parent folder name containing
                                // BASEMAPS, SHEETS, -SURVEY or -ENGINEERING therefore affects
                                // every document under it, and documents outside the root are
                                // still classified.
                                if (fullpath.ToUpper().Contains("BASEMAPS"))
                                {
                                    if (fullpath.ToUpper().Contains("-SURVEY"))
                                    {
                                        ftype = FileTypes.Basemap_FieldBook;
                                    }
                                    else
                                    {
                                        ftype = FileTypes.Basemap;
                                    }
                                }
                                else if (fullpath.ToUpper().Contains("SHEETS"))
                                {
                                    ftype = FileTypes.Sheet;
                                }

                            }
                            else if (extens.ToUpper() == ".XML")
                            {
                                // The copy-out setting is switched to 1 only when it was 0, and
                                // editFlag records that, so only that change is undone afterwards;
                                // a setting already at 1 is left as it is.
                                bool editFlag = false;
                                if (PWWrappers.aaApi_GetUserNumericSetting(UserSettingCopyOutForEdit) == 0)
                                {
                                    editFlag = true;
                                    PWWrappers.aaApi_SetUserNumericSetting(UserSettingCopyOutForEdit, 1);
                                }
                                var tmpFile = new System.Text.StringBuilder(1024);
                                // A successful copy-out puts the local file name into tmpFile.
                                // Otherwise the document's existing local file name is requested
                                // and parsed only if that file is present; in every other case the
                                // type is plain XML with no description.
                                if (PWWrappers.aaApi_CopyOutDocument(FolderID, docID, null, tmpFile, 1024))
                                {
                                    ftype = checkXMLFile(tmpFile.ToString(), out xmlDesc);
                                }
                                else//file is checked out and you don't have it, lets grab it just to get info, but don't save it.
                                {
                                    tmpFile = new System.Text.StringBuilder(1024);
                                    if (PWWrappers.aaApi_GetDocumentFileName(FolderID, docID, tmpFile, 1024))
                                    {
                                        if (System.IO.File.Exists(tmpFile.ToString()))
                                        {
                                            ftype = checkXMLFile(tmpFile.ToString(), out xmlDesc);
                                        }
                                        else
                                        {
                                            ftype = FileTypes.XML;
                                        }
                                    }
                                    else
                                    {
                                        ftype = FileTypes.XML;
                                    }
                                }
                                if (editFlag)
                                {
                                    PWWrappers.aaApi_SetUserNumericSetting(UserSettingCopyOutForEdit, 0);
                                }
                                dataLoaded = true;
                            }
                            else
                            {
                                dataLoaded = true;
                                if (fullpath.ToUpper().Contains("-SURVEY"))
                                {
                                    ftype = FileTypes.SurvData;
                                }
                                else if (fullpath.ToUpper().Contains("-ENGINEERING"))
                                {
                                    ftype = FileTypes.EngData;
                                }
                                else
                                {
                                    ftype = FileTypes.Misc;
                                }
                            }

                            // Desc and PWDocDesc both take the store's description field, while
                            // the attribute title and comments go to FileTitle and FileComments.
                            FileItem fi = new FileItem
                            {
                                Name = filename,
                                FullPath = fullpath,
                                RelPath = relpath,
                                LocalPath = "",
                                PWFolderID = FolderID,
                                PWDocID = docID,
                                fileExtention = extens,
                                fileType = ftype,
                                Category = ProCode,
                                Discipline = SOLRIMEXCode,
                                Desc = description,
                                PWDocDesc = description,
                                FileTitle = fileTitle,
                                FileComments = fileComments,
                                xmlDesc = xmlDesc,
                                fullyLoaded = dataLoaded
                            };
                            re.Add(fi);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Reads two detail columns of a file through the Shell.Application COM object, created
        /// late-bound from its ProgID. Column 21 goes to fileTitle and column 24 to fileComments.
        /// Any exception yields empty strings and false; GetItems ignores the returned flag.
        /// </summary>
        public static Boolean getTileComments(string fileDir, out string fileTitle, out string fileComments)
        {
            try
            {
                string Folder = Path.GetDirectoryName(fileDir);
                string FileName = Path.GetFileName(fileDir);

                Type shellAppType = Type.GetTypeFromProgID("Shell.Application");

                dynamic shell = Activator.CreateInstance(shellAppType);
                // The folder path is given a trailing backslash before NameSpace; ParseName then
                // finds the file by its bare name.
                Shell32.Folder objFolder = shell.NameSpace(Folder + @"\");

                // Qualified with Shell32 to keep it apart from the FolderItem model built in
                // GetItems.
                Shell32.FolderItem f = objFolder.ParseName(FileName);

                fileTitle = objFolder.GetDetailsOf(f, 21);
                fileComments = objFolder.GetDetailsOf(f, 24);

                return true;
            }
            catch (Exception)
            {
                fileTitle = "";
                fileComments = "";
                return false;
            }
        }
        /// <summary>
        /// This method check the xml file to make sure it is a landXML file and that is contains an alignemnt or surface.
        /// </summary>
        public static FileTypes checkXMLFile(string localPath, out string foundData)
        {
            // With XmlResolver cleared, loading does not fetch external DTDs or entities that the
            // file refers to.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A file that is not well-formed is plain XML with no description, so one bad file
            // neither stops a listing nor skips the copy-out setting's restore in GetPWItems.
            try
            {
                doc.Load(localPath);
            }
            catch (XmlException)
            {
                foundData = "";
                return FileTypes.XML;
            }

            // LandXML is matched anywhere in the document by exact, case-sensitive tag name;
            // without it the result is plain XML.
            XmlNodeList nodeBase = doc.GetElementsByTagName("LandXML");

            if (nodeBase.Count > 0)
            {
                System.Collections.Generic.List<AlignmentXML> alignments = new System.Collections.Generic.List<AlignmentXML>();
                System.Collections.Generic.List<string> surfaces = new System.Collections.Generic.List<string>();
                // Alignment elements at any depth below the root are gathered. Each becomes one
                // AlignmentXML entry, even one with no CoordGeom or Profile child.
                XmlNodeList xnList = doc.DocumentElement.GetElementsByTagName("Alignment");

                foreach (XmlNode xn in xnList)
                {
                    AlignmentXML tmpAX = new AlignmentXML();
                    XmlNodeList xnList2 = xn.ChildNodes;
                    foreach (XmlNode node in xnList2)
                    {
                        // Child names are compared upper-cased. The Name attribute of a CoordGeom
                        // sets HorzName, and if an alignment has several CoordGeom children the
                        // last one wins.
                        if (node.Name.ToUpper() == "COORDGEOM")
                        {
                            XmlAttributeCollection acol = node.Attributes;
                            foreach (XmlAttribute attr in acol)
                            {
                                if (attr.Name.ToUpper() == "NAME")
                                {
                                    string name = attr.Value;
                                    tmpAX.HorzName = name;
                                }
                            }
                        }
                        else if (node.Name.ToUpper() == "PROFILE")
                        {
                            // Each element child of a Profile adds its Name attribute, in document
                            // order, to the alignment's profile list.
                            var xnList3 = node.ChildNodes;
                            foreach (XmlNode node2 in xnList3)
                            {
                                XmlAttributeCollection acol = node2.Attributes;
                                // Comments and text inside a Profile have no attributes.
                                if (acol == null)
                                {
                                    continue;
                                }
                                foreach (XmlAttribute attr in acol)
                                {
                                    if (attr.Name.ToUpper() == "NAME")
                                    {
                                        string name = attr.Value;
                                        tmpAX.ProfileNames.Add(name);
                                    }
                                }
                            }
                        }
                    }
                    alignments.Add(tmpAX);
                }
                // Surface names are gathered here too, but they only appear in the result when the
                // file has no alignment.
                var xnList4 = doc.DocumentElement.GetElementsByTagName("Surface");
                foreach (XmlNode xn in xnList4)
                {
                    XmlAttributeCollection acol = xn.Attributes;
                    foreach (XmlAttribute attr in acol)
                    {
                        if (attr.Name.ToUpper() == "NAME")
                        {
                            string name = attr.Value;
                            surfaces.Add(name);
                        }
                    }
                }
                // Alignments take precedence: a file with any alignment is typed AlignmentXML and
                // its surfaces are not reported.
                if (alignments.Count > 0)
                {
                    if (alignments.Count > 1)
                    {
                        // Example: alignment A with profiles P1 and P2 and alignment B with none
                        // give "Alignments: Alignment Name: A Profiles: P1, P2 Alignment Name: B".
                        foundData = "Alignments:";
                        foreach (AlignmentXML ax in alignments)
                        {
                            foundData = foundData + " Alignment Name: ";
                            foundData = foundData + ax.HorzName;
                            if (ax.ProfileNames.Count > 0)
                            {
                                if (ax.ProfileNames.Count > 1)
                                {
                                    foundData = foundData + " Profiles: ";
                                    foreach (string profName in ax.ProfileNames)
                                    {
                                        foundData = foundData + profName + ", ";
                                    }
                                    // Drops the ", " after the last profile. This runs only after
                                    // at least two names were appended, so the string is long
                                    // enough.
                                    foundData = foundData.Substring(0, foundData.Length - 2);
                                }
                                else
                                {
                                    foundData = foundData + " Profile: " + ax.ProfileNames[0];
                                }
                            }
                        }
                    }
                    else
                    {
                        // A single alignment has no Alignments: heading, e.g. "Alignment Name: A
                        // Profile: P1".
                        foundData = "Alignment Name: ";
                        foundData = foundData + alignments[0].HorzName;
                        if (alignments[0].ProfileNames.Count > 0)
                        {
                            if (alignments[0].ProfileNames.Count > 1)
                            {
                                foundData = foundData + " Profiles: ";
                                foreach (string profName in alignments[0].ProfileNames)
                                {
                                    foundData = foundData + profName + ", ";
                                }
                                foundData = foundData.Substring(0, foundData.Length - 2);
                            }
                            else
                            {
                                foundData = foundData + " Profile: " + alignments[0].ProfileNames[0];
                            }
                        }
                    }
                    return FileTypes.AlignmentXML;
                }
                else if (surfaces.Count > 0)
                {
                    if (surfaces.Count > 1)
                    {
                        // Example: surfaces S1 and S2 give "Surfaces: S1, S2", and a lone surface
                        // gives "Surface: S1".
                        foundData = "Surfaces: ";
                        foreach (string fileSurf in surfaces)
                        {
                            foundData = foundData + fileSurf + ", ";
                        }
                        foundData = foundData.Substring(0, foundData.Length - 2);
                    }
                    else
                    {
                        foundData = "Surface: " + surfaces[0];
                    }
                    return FileTypes.SurfaceXML;
                }
                else
                {
                    // A LandXML file with neither alignments nor surfaces is typed plain XML with
                    // an empty description.
                    foundData = "";
                    return FileTypes.XML;
                }
            }
            else
            {
                foundData = "";
                return FileTypes.XML;
            }
        }
    }
}
