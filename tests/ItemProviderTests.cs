/*
 * Builds folder trees under a fresh temporary directory and checks what ItemProvider.GetItems
 * makes of them: the order of folders and files, the file type read from the folder names along
 * each path, and the description taken from LandXML files. Each instance gets its own root, which
 * Dispose deletes along with everything under it.
 */
using System;
using System.IO;
using System.Linq;
using BranoVex.Models;
using Xunit;

namespace BranoVex.Tests
{
    /// <summary>
    /// The project listing of a folder tree on disk. Paths here may use "/", so only what does not
    /// depend on the separator is asserted.
    /// </summary>
    public class ItemProviderTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance; xUnit creates the class anew for every test, so tests
        /// never share files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Creates any missing parent folders first, so a nested path can be written in one call;
        /// without text the file is empty.
        /// </summary>
        private void Write(string relPath, string text = "")
        {
            string path = Path.Combine(root, relPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
        }

        /// <summary>
        /// Looks only one level below the top-level folders, so it reaches files placed exactly one
        /// folder deep, such as X/align.xml; Single throws if the name is missing there or appears
        /// twice.
        /// </summary>
        private FileItem Listed(string name)
        {
            return ItemProvider.GetItems(root, root + Path.DirectorySeparatorChar).OfType<FolderItem>()
                .SelectMany(folder => folder.Items).OfType<FileItem>().Single(file => file.Name == name);
        }

        [Fact]
        public void ListsFoldersBeforeFilesAndTypesFilesByTheirPathMarkers()
        {
            Write("a-misc.txt");
            Write(Path.Combine("Z", "BASEMAPS", "base.dgn"));
            Write(Path.Combine("Z", "BASEMAPS-SURVEY", "field.dgn"));
            Write(Path.Combine("Z", "SHEETS", "sheet.dgn"));
            Write(Path.Combine("Z", "P-SURVEY", "points.txt"));
            Write(Path.Combine("Z", "P-ENGINEERING", "design.txt"));

            var items = ItemProvider.GetItems(root, root + Path.DirectorySeparatorChar);

            // Z and a-misc.txt are the only two top-level entries, so the folder must come first
            // and the file second.
            Assert.IsType<FolderItem>(items[0]);
            Assert.IsType<FileItem>(items[1]);
            // These files sit two levels under Z (Z/BASEMAPS/base.dgn), hence the SelectMany over
            // Z's subfolders; Cast would throw if any of those subfolders held a further folder.
            var files = ((FolderItem)items[0]).Items.OfType<FolderItem>().SelectMany(folder => folder.Items).Cast<FileItem>()
                .ToDictionary(file => file.Name, file => file.fileType);
            Assert.Equal(FileTypes.Basemap, files["base.dgn"]);
            // BASEMAPS-SURVEY also contains BASEMAPS, yet it must give Basemap_FieldBook rather
            // than Basemap.
            Assert.Equal(FileTypes.Basemap_FieldBook, files["field.dgn"]);
            Assert.Equal(FileTypes.Sheet, files["sheet.dgn"]);
            Assert.Equal(FileTypes.SurvData, files["points.txt"]);
            Assert.Equal(FileTypes.EngData, files["design.txt"]);
            Assert.Equal(FileTypes.Misc, ((FileItem)items[1]).fileType);
        }

        [Fact]
        public void DescribesLandXmlByItsAlignmentsAndSurfaces()
        {
            Write(Path.Combine("X", "align.xml"),
                "<LandXML><Alignments>" +
                "<Alignment name=\"CL\"><CoordGeom name=\"CL\"/><Profile><ProfAlign name=\"P1\"/><ProfAlign name=\"P2\"/></Profile></Alignment>" +
                "<Alignment name=\"RAMP\"><CoordGeom name=\"RAMP\"/><Profile><ProfAlign name=\"P3\"/></Profile></Alignment>" +
                "</Alignments></LandXML>");
            Write(Path.Combine("X", "surface.xml"), "<LandXML><Surfaces><Surface name=\"EG\"/><Surface name=\"FG\"/></Surfaces></LandXML>");
            // A Surface element is not enough outside a LandXML root: the file stays plain XML
            // with an empty description.
            Write(Path.Combine("X", "other.xml"), "<Settings><Surface name=\"EG\"/></Settings>");
            // The unclosed elements make this file unreadable as XML, yet it must still be listed,
            // typed as plain XML, rather than make the listing fail.
            Write(Path.Combine("X", "broken.xml"), "<LandXML><Surfaces>");

            FileItem alignments = Listed("align.xml");
            FileItem surfaces = Listed("surface.xml");
            FileItem other = Listed("other.xml");
            FileItem broken = Listed("broken.xml");

            Assert.Equal(FileTypes.AlignmentXML, alignments.fileType);
            // Each alignment's profiles are joined with ", ", and the label turns singular
            // (Profile) when there is just one.
            Assert.Equal("Alignments: Alignment Name: CL Profiles: P1, P2 Alignment Name: RAMP Profile: P3", alignments.xmlDesc);
            Assert.Equal(FileTypes.SurfaceXML, surfaces.fileType);
            Assert.Equal("Surfaces: EG, FG", surfaces.xmlDesc);
            Assert.Equal(FileTypes.XML, other.fileType);
            Assert.Equal("", other.xmlDesc);
            Assert.Equal(FileTypes.XML, broken.fileType);
            Assert.Equal("", broken.xmlDesc);
        }
    }
}
