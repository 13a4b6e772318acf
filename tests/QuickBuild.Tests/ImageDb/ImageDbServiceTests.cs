/*
 * Tests ImageDbService, which keeps one controller per opened image database and can save that
 * list to a folder and load it back. ImageDbController and the accessor that steps through a
 * database's frames are tested too. Each test owns a temp folder and a service built on
 * ImageDbFactory, and both are disposed after the test. Databases are made with TempFolder.Cdb, so
 * each frame is identified by the byte it is filled with.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Services.ImageDb;
using Xunit;

namespace QuickBuild.Tests.ImageDb
{
    public class ImageDbServiceTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();
        private readonly ImageDbService _service = new ImageDbService(new ImageDbFactory());

        public void Dispose()
        {
            _service.Dispose();
            _folder.Dispose();
        }

        [Fact]
        public void OpenDatabaseAddsOneControllerPerPath()
        {
            var path = _folder.Cdb("Parts.cdb", 1, 2);

            // The same path in upper case is treated as already open. Only one controller results,
            // and it keeps the first spelling as its Path.
            _service.OpenDatabase(path);
            _service.OpenDatabase(path.ToUpperInvariant());

            var controller = Assert.Single(_service.Databases);
            Assert.Equal("Parts", controller.Name);
            Assert.Equal(path, controller.Path);
            Assert.Equal(ImageDbState.Update, controller.State);
            // A CDB database has one stream, numbered 0, which carries the database's name and id.
            var stream = Assert.Single(controller.StreamInfo);
            Assert.Equal(("Parts", controller.Id, 0), (stream.DatabaseName, stream.DatabaseId, stream.StreamId));
        }

        [Theory]
        [InlineData("")]
        [InlineData("missing.cdb")]
        [InlineData("notes.txt")]
        public void OpenDatabaseRefusesPathsTheFactoryCannotOpen(string name)
        {
            // The cases are an empty path, a file that does not exist, and an existing file with
            // an extension the factory does not open. All three give the same ArgumentException
            // message.
            var path = name == "" ? "" : _folder.File(name);
            if (name == "notes.txt")
            {
                File.WriteAllText(path, "");
            }

            var error = Assert.Throws<ArgumentException>(() => _service.OpenDatabase(path));

            Assert.Equal("The path is not an image folder, an image file or an image database.", error.Message);
            Assert.Empty(_service.Databases);
        }

        [Fact]
        public void OpenDatabaseOfAFileThatIsNotADatabaseThrowsItsReasonAndAddsNothing()
        {
            var path = _folder.File("junk.cdb");
            File.WriteAllText(path, "not a database");

            // A .cdb file that is not a database throws FileOpenException naming the path, and the
            // service adds nothing.
            var error = Assert.Throws<FileOpenException>(() => _service.OpenDatabase(path));

            Assert.Contains(path, error.Message);
            Assert.Empty(_service.Databases);
        }

        [Fact]
        public async Task SaveAndLoadRestoreTheDatabases()
        {
            _service.OpenDatabase(_folder.Cdb("a.cdb", 1));
            _service.OpenDatabase(_folder.Cdb("b.cdb", 2));
            // The rename must be saved too. Sorting by name makes the comparison independent of
            // the order in which Load rebuilds the databases.
            _service.Databases[1].Name = "Renamed";
            var saved = _service.Databases.Select(d => (d.Id, d.Name, d.Path)).OrderBy(d => d.Name).ToArray();

            _service.Save(_folder.Path);
            _service.New();
            Assert.Empty(_service.Databases);
            Assert.True(_service.CanLoad(_folder.Path));
            await _service.Load(_folder.Path);

            // Save writes ImageDB.json, and the loaded databases keep their ids, names and paths
            // and open in Update.
            Assert.True(File.Exists(_folder.File("ImageDB.json")));
            Assert.Equal(saved, _service.Databases.Select(d => (d.Id, d.Name, d.Path)).OrderBy(d => d.Name));
            Assert.All(_service.Databases, d => Assert.Equal(ImageDbState.Update, d.State));
        }

        [Fact]
        public async Task LoadedDatabaseWhoseFileIsMissingFailsUntilFixed()
        {
            var path = _folder.Cdb("gone.cdb", 5);
            _service.OpenDatabase(path);
            _service.Save(_folder.Path);
            var moved = _folder.File("moved.cdb");
            _service.New();
            // The file is moved after saving, so Load finds nothing at the saved path. The
            // controller and its stream then come back Failed instead of the load throwing.
            File.Move(path, moved);

            await _service.Load(_folder.Path);
            var controller = Assert.Single(_service.Databases);
            Assert.Equal(ImageDbState.Failed, controller.State);
            Assert.Equal(ImageDbState.Failed, controller.StreamInfo[0].State);

            // Reconfigure points the controller at the moved file, after which its stream can be
            // read again.
            controller.Reconfigure(moved);

            Assert.Equal(ImageDbState.Update, controller.StreamInfo[0].State);
            Assert.Equal(5, TempFolder.Pixel(controller.GetImage(0, 0)));
        }

        [Fact]
        public void RemoveDatabaseClosesAndRemovesIt()
        {
            var path = _folder.Cdb("remove.cdb", 1);
            _service.OpenDatabase(path);
            var controller = _service.Databases[0];

            // Removal also matches the path ignoring case, and it closes the database.
            _service.RemoveDatabase(path.ToUpperInvariant());

            Assert.Empty(_service.Databases);
            Assert.Equal(ImageDbState.Closed, controller.State);
        }

        [Fact]
        public void ControllerRenamesItsDatabaseAndActsOnItsFile()
        {
            var path = _folder.Cdb("frames.cdb", 10, 20, 30);
            _service.OpenDatabase(path);
            var controller = (ImageDbController)_service.Databases[0];

            controller.Name = "Renamed";
            Assert.Equal("Renamed", controller.ImageDb.Name);
            Assert.Equal("Renamed", controller.StreamInfo[0].DatabaseName);

            // AddImage returns the new index 3, after the three existing frames. Deleting index 0
            // then shifts the rest down, which leaves 20, 30, 40 and nothing at index 3.
            Assert.Equal(3, controller.AddImage(TempFolder.Image(40)));
            controller.DeleteImage(new[] { 0 });
            controller.Save();

            Assert.Equal(new byte[] { 20, 30, 40 }, Enumerable.Range(0, 3).Select(i => TempFolder.Pixel(controller.GetImage(i, 0))));
            Assert.Null(controller.GetImage(3, 0));
            Assert.Equal(3, controller.GetFrameList().Count);
            controller.Close();
            // After Close, the file reopened directly holds 3 frames, so Save wrote both the add
            // and the delete.
            Assert.Equal(3, new Prototyping.Services.ImageDb.Cdb.CdbImageDb(path).FrameCount);
        }

        [Fact]
        public void ImageDbSourceAccessorStepsThroughTheFramesAndWrapsAround()
        {
            _service.OpenDatabase(_folder.Cdb("steps.cdb", 1, 2, 3));
            // The accessor starts on frame 0, and each NextImage moves one frame on, wrapping from
            // the last frame to the first. Four steps from 1 give 2, 3, 1, 2, and the current
            // image is then the last one returned.
            var accessor = new ImageDbSourceAccessor(_service, _service.Databases[0].Id, 0);

            Assert.Equal(3, accessor.ImageCount);
            Assert.Equal(1, TempFolder.Pixel(accessor.CurrentImage()));
            var next = Enumerable.Range(0, 4).Select(_ => TempFolder.Pixel(accessor.NextImage())).ToArray();

            Assert.Equal(new byte[] { 2, 3, 1, 2 }, next);
            Assert.Equal(2, TempFolder.Pixel(accessor.CurrentImage()));
        }
    }
}
