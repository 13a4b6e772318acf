/*
 * Wraps a CDB image database file behind IImageDb, forwarding appends, deletes and frame reads to
 * the ImageFileCDB object held in _cdbFile. Opening an existing file tries Update mode first and
 * falls back to Read if that open throws FileOpenException. A missing file is created only when
 * Write is requested; otherwise State becomes Failed and no file object is opened. The file
 * object's Changed event is relayed as this class's Changed, and Close unsubscribes before
 * closing. Save reopens the same file in Update mode, and Fix reopens the database at a new path.
 */
using System.Threading.Tasks;
using Cognex.Vision;
using Cognex.Vision.ImageFile;
using System;
using System.IO;
using System.Linq;
using QuickBuild.Prototyping.Services.Properties;


namespace QuickBuild.Prototyping.Services.ImageDb.Cdb
{
    public class CdbImageDb : IImageDb
    {
        #region Construction

        /// <summary>
        /// openMode matters only when the file does not exist, because an existing file is always
        /// opened in Update or Read. Name drops the folder and extension, so "C:\imgs\run1.cdb"
        /// gives "run1".
        /// </summary>
        public CdbImageDb(string filename, ImageFileModeConstants openMode = ImageFileModeConstants.Read)
        {
            Name = Path.GetFileNameWithoutExtension(filename);
            OpenImageFileCdb(filename, openMode);
        }

        /// <summary>
        /// Also used by Fix, which first closes and unsubscribes from the previous file object.
        /// </summary>
        private void OpenImageFileCdb(string filename, ImageFileModeConstants openMode)
        {
            _filename = filename;
            SourcePath = _filename;


            if (File.Exists(_filename))
            {
                try
                {
                    _cdbFile = new ImageFileCDB();
                    _cdbFile.Changed += CdbFileOnChanged;
                    _cdbFile.Open(filename, ImageFileModeConstants.Update);
                    State = ImageDbState.Update;
                }
                catch (FileOpenException)
                {
                    // A new object is created for the Read retry instead of reusing the one whose
                    // Update open threw.
                    _cdbFile = new ImageFileCDB();
                    _cdbFile.Changed += CdbFileOnChanged;
                    _cdbFile.Open(filename, ImageFileModeConstants.Read);
                    State = ImageDbState.Read;
                }
            }
            else
            {
                // When the file is missing, only Write creates it. Read and Update, including the
                // Update mode that Fix passes, leave State as Failed.
                if (openMode == ImageFileModeConstants.Write)
                {
                    _cdbFile = new ImageFileCDB();
                    _cdbFile.Changed += CdbFileOnChanged;
                    _cdbFile.Open(filename, ImageFileModeConstants.Write);
                    State = ImageDbState.Write;
                }
                else
                {
                    State = ImageDbState.Failed;
                }
            }
        }

        #endregion

        

        #region Events

        public event EventHandler Changed;

        #endregion

        #region Properties

        public string Name { get; set; }
        public string SourcePath { get; private set; }
        public ImageDbState State { get; private set; }
        /// <summary>
        /// Reports 0 only while no file object has been assigned, such as after a construction that
        /// failed.
        /// </summary>
        public int FrameCount => this._cdbFile == null ? 0 : this._cdbFile.Count;

        #endregion

        #region IImageDb

        /// <summary>
        /// The frame must carry exactly one data item, and that item's GetAcquisitionData must
        /// return an IImage, so the loop body runs once.
        /// </summary>
        public Task AppendFrame(IFrame frame)
        {
            if (this._cdbFile == null)
            {
                // Thrown on purpose with a message when no file object exists.
                throw new NullReferenceException(Resources.CdbImageDbIsNotConnected);
            }

            if (frame.Data.Length != 1)
            {
                throw new ArgumentException(Resources.CdbImageDbAddFrameSingleSourceErrorMessage);
            }

            foreach (var data in frame.Data)
            {
                if (!(data.GetAcquisitionData() is IImage image))
                {
                    throw new ArgumentException(Resources.CdbImageDbAddFrameInvalidDataErrorMessage);
                }

                this._cdbFile.Append(image);
            }

            return Task.CompletedTask;
        }

        public Task<int> AppendImage(IImage image)
        {
            if (this._cdbFile == null)
            {
                throw new NullReferenceException(Resources.CdbImageDbIsNotConnected);
            }

            this._cdbFile.Append(image);
            // The index is taken from Count after the append. A file holding 3 images has a Count
            // of 4 after the append, so this returns 3.
            return Task.FromResult(this._cdbFile.Count - 1);
        }

        public Task DeleteFrames(int[] imageIndexes)
        {
            // Delete takes the library's Int32Collection, so the plain array is copied into one
            // first.
            Int32Collection indexList = new Int32Collection();
            indexList.AddRange(imageIndexes);

            this._cdbFile.Delete(indexList);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IImageDb reference. The index is not checked here. If the parent's indexer throws for it
        /// later, CdbFrame.GetAcquisitionData returns null.
        /// </summary>
        Task<IFrame> IImageDb.GetFrame(int index)
        {
            if (this._cdbFile == null)
            {
                throw new NullReferenceException(Resources.CdbImageDbIsNotConnected);
            }

            return Task.FromResult((IFrame)new CdbFrame(_cdbFile, index));
        }
        
        public Task<System.Collections.Generic.IEnumerable<IFrame>> GetFrames(int[] imageIndexes)
        {
            // Select is deferred, so frames are built only when the result is enumerated. The
            // lambda reads _cdbFile at that moment, which means a Save or Fix before enumeration
            // makes these frames use the new file object.
            return Task.FromResult((System.Collections.Generic.IEnumerable<IFrame>)imageIndexes.Select(i => new CdbFrame(_cdbFile, i)));
        }

        /// <summary>
        /// Builds a new snapshot on every read, with one stream named "Source" with id 0. Type is
        /// left null.
        /// </summary>
        public ImageDbInfo DbInfo => new ImageDbInfo()
        {
            FrameCount = FrameCount,
            Name = Name,
            Path = SourcePath,
            ImageStreams = new[] {new ImageStreamInfo("Source", 0)}
        };

        #endregion

        #region IPersist

        public Task Save()
        {
            if (this._cdbFile == null)
            {
                throw new NullReferenceException(Resources.CdbImageDbIsNotConnected);
            }

            // Close finishes synchronously, so Wait returns at once. The file is then reopened in
            // Update mode whatever mode it was in before.
            this.Close().Wait();

            this._cdbFile = new ImageFileCDB();
            this._cdbFile.Open(this._filename, ImageFileModeConstants.Update);
            // Unlike OpenImageFileCdb, this subscribes after Open, so anything raised during the
            // open itself is not relayed.
            this._cdbFile.Changed += this.CdbFileOnChanged;

            this.State = ImageDbState.Update;

            return Task.CompletedTask;
        }

        /// <summary>
        /// _cdbFile keeps pointing at the closed object; only State records the closure.
        /// </summary>
        public Task Close()
        {
            if (this._cdbFile != null)
            {
                this._cdbFile.Changed -= this.CdbFileOnChanged;
                this._cdbFile.Close();  
            }

            State = ImageDbState.Closed;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fix reopens in Update mode, so a path that does not exist leaves State as Failed and
        /// creates no file.
        /// </summary>
        public Task Fix(string path)
        {
            this.Close().Wait();
            OpenImageFileCdb(path, ImageFileModeConstants.Update);
            // Changed is raised once here because the new object's subscription only relays
            // changes that happen later.
            this.Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }


        /// <summary>
        /// The library's ChangedEventArgs is dropped; subscribers only learn that something
        /// changed.
        /// </summary>
        private void CdbFileOnChanged(object sender, ChangedEventArgs e)
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Fields

        private ImageFileCDB _cdbFile;
        private string _filename;

        #endregion
    }
}
