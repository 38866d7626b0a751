/*
 * Tests site files. A site's cameras are exported to a file with ISiteExportService and read back
 * with IImportSiteService, and the file dialogs' filter resources are checked. Hand-written files
 * from WriteFile cover replacing a site of the same name, a file version the program refuses, and
 * files that fail to import. Describe writes a camera as
 * "address:port;videoSourceIndex;serial;name", the same form as the camera lines written to those
 * files.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Properties;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Export.Private;
using CameraCompanion.Sites.Import;
using CameraCompanion.Tests.LogIn;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Sites
{
    /// <summary>
    /// Site files: a site's cameras exported to a file and imported as a site again; the file dialogs' filters.
    /// </summary>
    public class SiteFileTests
    {
        [Fact]
        public void TheFileDialogsFiltersAreDescriptionAndPatternPairsOfTheFilesWrittenAndRead()
        {
            var filters = new[]
            {
                (Resources.Export_SaveFileFilter, "*.accs"), (Resources.Import_SiteFilter, "*.accs"),
                (Resources.SystemReport_SaveFileFilter, "*.zip"), (Resources.ConfigurationSheetControlViewModel_PDFDocument, "*.pdf")
            };
            foreach (var (filter, pattern) in filters)
            {
                // Each filter must be exactly one description and one pattern split by '|'. A
                // value such as "Site|*.accs" passes for the site filters.
                var pair = filter.Split('|');
                Assert.Equal(2, pair.Length);
                Assert.False(string.IsNullOrWhiteSpace(pair[0]));
                Assert.Equal(pattern, pair[1]);
            }
        }

        [Fact]
        public async Task ExportedSiteFileImportedAgainGivesASiteWithTheSameCameras()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var dual = network.Cameras[2];
                // The third device is used twice, with video source indexes 0 and 1, so the site
                // holds three cameras from two devices.
                var exported = program.CreateSite("Shop", "pass", SiteProgram.Camera(network.Cameras[0]), SiteProgram.Camera(dual), SiteProgram.Camera(dual, videoSourceIndex: 1));
                var cameraList = program.Resolve<ICameraListSettingService>();
                // The new name contains ';' and ':', the separators of the camera lines, and must
                // come back unchanged after import.
                cameraList.RenameCamera(cameraList.Cameras[0], "Door; north: 2");
                var file = Path.Combine(program.Folder, "Shop.accs");
                await program.Resolve<ISiteExportService>().ExportSiteToFileAsync(file);
                var exportedCameras = program.Resolve<ICameraListSettingService>().Cameras.Select(Describe).ToList();
                Assert.Equal(3, exportedCameras.Count);
                Assert.EndsWith(";Door; north: 2", exportedCameras[0]);

                var imports = program.Resolve<IImportSiteService>();
                // "shop" is reported as used by the site "Shop", so the name check ignores case.
                Assert.True(imports.IsSiteNameUsedByAnySite("shop"));
                // With replace false, the import adds a second site under a new id, and that site
                // becomes current.
                var result = await imports.ImportSiteAsync(file, false, "Shop");

                Assert.Equal(ImportResult.Successful, result);
                var sites = program.Resolve<ISiteService>();
                Assert.NotEqual(exported.Id, sites.CurrentSite.Id);
                Assert.Equal(2, sites.Sites.Count());
                // The cameras read after program.Start() must equal the exported ones in order,
                // renamed name included.
                Assert.Equal(exportedCameras, program.Start().Resolve<ICameraListSettingService>().Cameras.Select(Describe));
            }
        }

        [Fact]
        public async Task SiteImportedToReplaceASiteOfItsNameTakesThatSitesPlace()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var old = program.CreateSite("Shop", "pass", SiteProgram.Camera(network.Cameras[0]));
                // A version line "1.0" followed by one camera line in Describe's form.
                var file = WriteFile(program, "1.0", "127.0.0.1:8080;0;ACCC8E000001;Door");

                // With replace true, the old Shop is gone and the only site is a new Shop with a
                // different id.
                var result = await program.Resolve<IImportSiteService>().ImportSiteAsync(file, true, "Shop");

                Assert.Equal(ImportResult.Successful, result);
                var site = program.Resolve<ISiteService>().Sites.Single();
                Assert.Equal("Shop", site.Name);
                Assert.NotEqual(old.Id, site.Id);
                Assert.Equal("127.0.0.1:8080;0;ACCC8E000001;Door", Describe(program.Resolve<ICameraListSettingService>().Cameras.Single()));
            }
        }

        [Fact]
        public async Task SiteFileOfAnotherMajorVersionIsReportedUnreadableAndAddsNoSite()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                // Major version 2 gives UnreadableFileVersion rather than ImportFailed, and no
                // site is added.
                var file = WriteFile(program, "2.0", "camera:80|ACCC8E000001");

                var result = await program.Resolve<IImportSiteService>().ImportSiteAsync(file, false, "Shop");

                Assert.Equal(ImportResult.UnreadableFileVersion, result);
                Assert.Empty(program.Resolve<ISiteService>().Sites);
            }
        }

        /// <summary>
        /// Cases: a camera address with no port, a version that is not a number, and a null
        /// version, which means no file is written at all.
        /// </summary>
        [Theory]
        [InlineData("1.0", "127.0.0.1;0;ACCC8E000001;Door")]
        [InlineData("one", "127.0.0.1:8080;0;ACCC8E000001;Door")]
        [InlineData(null, null)]
        public async Task SiteFileThatCannotBeReadFailsTheImport(string version, string camera)
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                // For the null case the path names a file that is never created.
                var file = version == null ? Path.Combine(program.Folder, "missing.accs") : WriteFile(program, version, camera);

                var result = await program.Resolve<IImportSiteService>().ImportSiteAsync(file, false, "Shop");

                Assert.Equal(ImportResult.ImportFailed, result);
                Assert.Empty(program.Resolve<ISiteService>().Sites);
            }
        }

        private static string WriteFile(SiteProgram program, params string[] lines)
        {
            // The program's folder may not exist yet, and CreateDirectory does nothing if it does.
            Directory.CreateDirectory(program.Folder);
            var file = Path.Combine(program.Folder, "site.accs");
            File.WriteAllLines(file, lines);
            return file;
        }

        private static string Describe(StoredCamera camera)
        {
            return camera.Address + ":" + camera.Port + ";" + camera.VideoSourceIndex + ";" + camera.SerialNumber + ";" + camera.Name;
        }
    }
}
