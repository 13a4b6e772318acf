/*
 * Tests CdbImageDb, which reads and writes an image database file, through its states, appends,
 * deletes, comment metadata and repointing; the extension lookup of ImageFileExtensions is tested
 * too. Each test gets its own temp folder. TempFolder.Cdb writes 2 by 2 images, each filled with
 * one byte, and FirstPixel reads that byte back, so a frame is identified by its fill value.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cognex.Vision;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Prototyping.Services.ImageDb.Cdb;
using Xunit;

namespace QuickBuild.Tests.ImageDb
{
    public class CdbImageDbTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose() => _folder.Dispose();

        /// <summary>
        /// Reads the frame's first image, which must be a GreyImage, since TempFolder.Pixel casts
        /// it.
        /// </summary>
        private static byte FirstPixel(IFrame frame) => TempFolder.Pixel(frame.Data[0].GetAcquisitionData());

        /// <summary>
        /// A frame that is its own acquisition data, repeated count times. This lets tests hand in
        /// frames that hold several images or data that is not an image.
        /// </summary>
        private class TestFrame : IFrame, IAcquisitionData
        {
            private readonly object _data;
            private readonly int _count;

            public TestFrame(object data, int count = 1)
            {
                _data = data;
                _count = count;
            }

            /// <summary>
            /// Builds a new array on each read, and every element is the frame itself.
            /// </summary>
            public IAcquisitionData[] Data => Enumerable.Repeat<IAcquisitionData>(this, _count).ToArray();
            public IMetadata Metadata => null;
            public object GetAcquisitionData() => _data;
        }

        [Fact]
        public async Task NewDatabaseKeepsAppendedImagesAndFramesAfterSaveAndReopen()
        {
            var path = _folder.File("new.cdb");
            var db = new CdbImageDb(path, ImageFileModeConstants.Write);
            Assert.Equal(ImageDbState.Write, db.State);

            // The first append returns index 0 and the appended frame takes index 1. The append
            // after Save then returns 2, which shows the file stays open for writing after Save.
            Assert.Equal(0, await db.AppendImage(TempFolder.Image(10)));
            await db.AppendFrame(new TestFrame(TempFolder.Image(20)));
            await db.Save();
            Assert.Equal(2, await db.AppendImage(TempFolder.Image(30)));
            await db.Close();
            Assert.Equal(ImageDbState.Closed, db.State);

            // Opening an existing file without a mode gives the Update state, and Name is the file
            // name without its extension.
            var reopened = new CdbImageDb(path);
            Assert.Equal(ImageDbState.Update, reopened.State);
            Assert.Equal("new", reopened.Name);
            Assert.Equal(3, reopened.FrameCount);
            var frames = (await reopened.GetFrames(new[] { 0, 1, 2 })).Select(FirstPixel);
            Assert.Equal(new byte[] { 10, 20, 30 }, frames);
        }

        [Fact]
        public async Task DeleteFramesRemovesExactlyTheChosenFrames()
        {
            var path = _folder.File("delete.cdb");
            var db = new CdbImageDb(path, ImageFileModeConstants.Write);
            var changes = 0;
            db.Changed += (_, _) => changes++;
            // Five appends raise Changed five times and the single DeleteFrames call raises it
            // once more, giving 6. Deleting indexes 3 and 0, given out of order, removes the
            // images filled with 4 and 1, which leaves 2, 3 and 5.
            foreach (byte value in new byte[] { 1, 2, 3, 4, 5 })
            {
                await db.AppendImage(TempFolder.Image(value));
            }

            await db.DeleteFrames(new[] { 3, 0 });
            await db.Close();

            Assert.Equal(6, changes);
            var reopened = new CdbImageDb(path);
            var frames = (await reopened.GetFrames(Enumerable.Range(0, reopened.FrameCount).ToArray())).Select(FirstPixel);
            Assert.Equal(new byte[] { 2, 3, 5 }, frames);
        }

        [Fact]
        public async Task MissingFileOpenedForReadingIsFailedWithNoFrames()
        {
            // Opening a missing file in the default mode neither creates the file nor throws; the
            // database is Failed and reports zero frames.
            var path = _folder.File("missing.cdb");
            var db = new CdbImageDb(path);

            Assert.Equal(ImageDbState.Failed, db.State);
            Assert.Equal(0, db.FrameCount);
            Assert.Equal(0, db.DbInfo.FrameCount);
            Assert.False(File.Exists(path));
            await Assert.ThrowsAsync<NullReferenceException>(() => db.AppendImage(TempFolder.Image(1)));
        }

        [Fact]
        public async Task ExistingFileThatCannotBeWrittenOpensAsRead()
        {
            var path = _folder.Cdb("readonly.cdb", 7);
            // With the file read-only, asking for Update falls back to Read, and the existing
            // frame can still be read.
            File.SetAttributes(path, FileAttributes.ReadOnly);

            var db = new CdbImageDb(path, ImageFileModeConstants.Update);

            Assert.Equal(ImageDbState.Read, db.State);
            Assert.Equal(1, db.FrameCount);
            Assert.Equal(7, FirstPixel(await ((IImageDb)db).GetFrame(0)));
        }

        [Fact]
        public async Task AppendFrameRejectsFramesWithoutExactlyOneImage()
        {
            var db = new CdbImageDb(_folder.File("frames.cdb"), ImageFileModeConstants.Write);

            // A frame with two images and a frame whose data is not an image are both refused with
            // ArgumentException, and neither is stored.
            await Assert.ThrowsAsync<ArgumentException>(() => db.AppendFrame(new TestFrame(TempFolder.Image(1), 2)));
            await Assert.ThrowsAsync<ArgumentException>(() => db.AppendFrame(new TestFrame("not an image")));
            Assert.Equal(0, db.FrameCount);
        }

        [Fact]
        public async Task CommentIsTheOnlyMetadataOfAFrame()
        {
            var path = _folder.File("comments.cdb");
            // The file is written directly through ImageFileCDB, so the image can carry a comment
            // when it is appended.
            var file = new ImageFileCDB();
            file.Open(path, ImageFileModeConstants.Write);
            file.Append(TempFolder.Image(1), "first shot");
            file.Close();

            var metadata = (await ((IImageDb)new CdbImageDb(path)).GetFrame(0)).Data[0].Metadata;

            Assert.Equal("first shot", metadata.GetMetadata("Comment"));
            // Any other key throws an ArgumentException whose message quotes the key.
            var error = Assert.Throws<ArgumentException>(() => metadata.GetMetadata("Exposure"));
            Assert.Contains("'Exposure'", error.Message);
        }

        [Fact]
        public async Task FixRepointsTheDatabaseToAnotherFile()
        {
            var other = _folder.Cdb("other.cdb", 9, 8);
            // gone.cdb is never created, so the database starts without a file. Fix points it at
            // the other file, raises Changed and moves to Update with that file's 2 frames.
            var db = new CdbImageDb(_folder.File("gone.cdb"));
            var changed = false;
            db.Changed += (_, _) => changed = true;

            await db.Fix(other);

            Assert.True(changed);
            Assert.Equal(ImageDbState.Update, db.State);
            Assert.Equal(other, db.SourcePath);
            Assert.Equal(2, db.FrameCount);
        }

        [Fact]
        public async Task LoaderIsChosenByExtensionIgnoringCase()
        {
            var extensions = ImageFileExtensions.Instance;

            Assert.IsType<ImageFilePNG>(extensions.GetLoaderByExtension(".png"));
            Assert.IsType<ImageFilePNG>(extensions.GetLoaderByExtension(".PNG"));
            Assert.IsType<ImageFileJPEG>(extensions.GetLoaderByExtension(".jpeg"));
            // The lookup ignores case, and both the empty string and an extension with no loader
            // give null.
            Assert.Null(extensions.GetLoaderByExtension(""));
            Assert.Null(extensions.GetLoaderByExtension(".tif"));
        }
    }
}
