/*
 * Writes an auto sequence group archive and an inspection definitions file directly, then checks
 * what the Atmpx and Indf channels read back. A third test checks that generating custom
 * inspection XML includes a child that has no Guid. The temporary directory is per test and is
 * deleted on Dispose.
 */
using System.IO.Compression;
using System.Text;
using Ion.Sdk.Ici;
using Ion.Sdk.Idi;
using Xunit;

namespace Ion.Sdk.Tests.FileChannels
{
    // Files are written by hand: WriteAsync stops in the checksum step, whose strings the code hides.
    public class GroupAndInspectionFileTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("ion-group-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task AutoSequenceGroupFileReadsIntoAGroupWithItsHeaderAndFolders()
        {
            string path = Path.Combine(dir, "group.atmpx");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var entry = zip.CreateEntry("main.xml").Open())
            {
                // Node b names a as its PID, so Inner sits under Outer. Outer's empty PID makes it
                // the only top-level node.
                entry.Write(Encoding.UTF8.GetBytes(
                    "<AT_templates id=\"\"><Header><DatabaseVersion>1.2</DatabaseVersion><RegionId>1</RegionId><ChildRegionId>11</ChildRegionId>" +
                    "<Guid>group-1</Guid><FileOwner>owner</FileOwner></Header>" +
                    "<TreeView><Node Id=\"a\"><Type>Folder</Type><N>Outer</N><PID></PID><IsShortcut>0</IsShortcut></Node>" +
                    "<Node Id=\"b\"><Type>Folder</Type><N>Inner</N><PID>a</PID><IsShortcut>0</IsShortcut></Node></TreeView>" +
                    "<Data><ATs /></Data></AT_templates>"));
            }

            var group = await Channel.Atmpx.ReadAsync(path);

            // The group name comes from the file name without its extension, while Guid, owner and
            // database version come from the Header.
            Assert.Equal(("group", "group-1", "owner", "1.2"), (group.Name, group.Guid, group.Owner, group.DatabaseVersion));
            Assert.Equal((1u, 11u), (group.MasterRegionId, group.ChildRegionId));
            var outer = Assert.IsType<FolderAutoSequenceTreeViewNode>(Assert.Single(group.TreeView.Children));
            Assert.Equal("Outer", outer.Name);
            Assert.Equal("Inner", Assert.Single(outer.Children).Name);
        }

        [Fact]
        public async Task InspectionDefinitionsFileReadsIntoCustomInspections()
        {
            string path = Path.Combine(dir, "inspections.indf");
            // Unlike the group file, the inspection definitions are plain XML, not a zip archive.
            File.WriteAllText(path,
                "<InspectionDefinitions><Header /><Data>" +
                "<CustomInspection Guid=\"insp-1\"><Name>Visual check</Name><Scope>2</Scope><Comment>before use</Comment></CustomInspection>" +
                "</Data></InspectionDefinitions>");

            var inspection = Assert.Single(await Channel.Indf.ReadAsync(path));

            Assert.Equal(("insp-1", "Visual check", 2, "before use"), (inspection.Guid, inspection.Name, inspection.Scope, inspection.Comment));
        }

        [Fact]
        public void CustomInspectionIsWrittenWhileAChildHasNoGuidYet()
        {
            var inspection = new Ion.Sdk.Ici.Data.Tests.IciCustomInspection { Guid = "insp-1", Name = "Visual check" };
            inspection.Children.Add(new Ion.Sdk.Ici.Data.Tests.IciCustomInspection { Name = "Cable", DataType = 1, Status = Ion.Sdk.Ddr.GeneralStatus.Pass, Parent = inspection });

            var element = Ion.Sdk.Ici.Communication.Padfx.PadfxTranslator.GenerateCustomInspection(inspection);

            // The count includes the element itself, so 2 means the child was written as a nested
            // element of the same name.
            Assert.Equal(2, element.DescendantsAndSelf(element.Name).Count());
        }
    }
}
