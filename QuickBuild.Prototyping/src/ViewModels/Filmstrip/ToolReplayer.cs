using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cognex.Filmstrip;
using Cognex.Filmstrip.Frame;
using Cognex.Vision;
using Cognex.Vision.Implementation;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
    /// <summary>
    /// Replays recorded frames through one tool by loading each burst's image into the tool input
    /// pin with the same name, then running the tool.
    /// </summary>
    partial class ToolReplayer : ReactiveObject, IReplayer
    {
		private readonly ITool _tool;
        private CancellationTokenSource _cancellationTokenSource;
        private const string CognexOmxIImageTypeName = "Cognex::Vision::IImage";
        
        #region IReplayer properties and events
        [Reactive] public partial bool CanPlay { get; set; }
        public double PlaybackDelay { get; set; }

        public event EventHandler PlaybackError;
        public event EventHandler PlaybackStopped;
        public event EventHandler<Model> FramePlayed;
        #endregion

        public ToolReplayer(ITool tool)
        {
			CanPlay = true;
			_tool = tool;
		}

		#region Implements IReplayer
		/// <summary>
		/// Executes one Pass over a single frame
		/// </summary>
		/// <param name="frame"></param>
		public void Play(Model frame)
		{
			try
			{
				// Any failure while loading images or running the tool is reported through
				// PlaybackError instead of being thrown to the caller.
				DoPlay(frame);
			}
			catch
			{
				PlaybackError?.Invoke(this, EventArgs.Empty);
            }
		}
        /// <summary>
        /// Executes a series of passes over a number of frames
        /// </summary>
        /// <param name="frameEnumerator"></param>
        public void Play(IEnumerator<Model> frameEnumerator)
        {
            // DoPlay returns the loop as an Action, so StartNew runs it on a pool thread and this
            // call returns at once.
            Task.Factory.StartNew(DoPlay(frameEnumerator));
        }
		
		/// <summary>
		/// Stops the replayer
		/// </summary>
		public void Stop()
		{
            // Stops the series at the next loop check or during the delay; it does nothing if no
            // series has started.
            _cancellationTokenSource?.Cancel();
        }
		#endregion

        private void DoPlay(Model frame)
        {
            if (!frame.HasImages)
            {
                return;
            }

            var imagesReady = true;
            foreach (var burst in frame.Bursts)
            {
                // Every burst is still loaded after one fails, but the tool runs only if all of
                // them succeeded.
                imagesReady &= SetPinValue(burst);
            }

            if (!imagesReady)
            {
                return;
            }

            _tool.Run();
            FramePlayed?.Invoke(this, frame);
        }

        private Action DoPlay(IEnumerator<Model> frameEnumerator)
        {
            // A new source for each series means Stop only cancels the most recent series. It is
            // made before the series starts, so a Stop that comes first still cancels it.
            _cancellationTokenSource = new CancellationTokenSource();
            return () =>
            {
                try
                {
                    // MoveNext runs before the cancellation check, so one more frame is pulled
                    // from the enumerator after Stop is called.
                    while (frameEnumerator.MoveNext() && !_cancellationTokenSource.IsCancellationRequested)
                    {
                        var frame = frameEnumerator.Current;
                        DoPlay(frame);
                        // A cancelled delay throws AggregateException from Wait, which the filter
                        // below ends quietly as a normal stop.
                        Task.Delay(TimeSpan.FromSeconds(PlaybackDelay), _cancellationTokenSource.Token).Wait();
                    }
                }
                catch (TaskCanceledException)
                {
                    // nothing to do
                }
                catch (AggregateException ex) when (ex.InnerExceptions[0] is TaskCanceledException)
                {
                    // nothing to do
                }
                catch
                {
                    PlaybackError?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    // This is raised however the loop ends: all frames played, cancelled, or
                    // failed.
                    PlaybackStopped?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Sets the pin value on the given burst
        /// </summary>
        /// <param name="burst">the burst object</param>
        /// <returns>True if the values were set, otherwise false</returns>
        private bool SetPinValue(Burst.Model burst)
        {
            var burstSource = (ToolPinFilmstripAcquisitionSource)burst.Source;
            var pin = _tool.Inputs.Cast<ToolPin>()
                .FirstOrDefault(i => i.PinType.Name == CognexOmxIImageTypeName && i.Name == burstSource.PinName);

            if (pin == null)
            {
                return false;
            }

            var frameSource = burst.Acquisitions.FirstOrDefault()?.Source;
            if (!frameSource.HasValue)
            {
                return false;
            }

            // Ensure the frame number is not out of bounds
            frameSource = Math.Min(frameSource.Value, burstSource.Idb.Info.FrameCount - 1);
            pin.Value = burstSource.Idb.GetImage(frameSource.Value, 0);

            return true;
        }
    }
}
