// Stand-in for outside vision editor controls that no registry serves: plain WinForms controls for a FIFO and a display.
using System;
using System.Windows.Forms;
using Cognex.Vision.Acquisition;
using Cognex.Vision.Display;

namespace Cognex.VisionPro
{
    /// <summary>
    /// Shows the camera and video format of its FIFO and edits the FIFO's trigger settings.
    /// </summary>
    public class AcqFifoCtl : UserControl
    {
        private readonly Label _source = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly PropertyGrid _triggerParams = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private IAcqFifo _subject;

        public AcqFifoCtl()
        {
            Controls.Add(_triggerParams);
            Controls.Add(_source);
        }

        public event EventHandler SubjectChanged;

        public IAcqFifo Subject
        {
            get => _subject;
            set
            {
                _subject = value;
                _source.Text = value == null ? string.Empty : $"{value.FrameGrabber?.Name}\n{(value as AcqFifo)?.VideoFormat}";
                _triggerParams.SelectedObject = value?.OwnedTriggerParams;
                SubjectChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Shows the size of the image in its display.
    /// </summary>
    public class DisplayStatusBar : Label
    {
        private DisplayControl _displayControl;

        public DisplayControl DisplayControl
        {
            get => _displayControl;
            set
            {
                if (_displayControl != null)
                {
                    _displayControl.Invalidated -= OnDisplayInvalidated;
                }

                _displayControl = value;
                if (_displayControl != null)
                {
                    _displayControl.Invalidated += OnDisplayInvalidated;
                }

                OnDisplayInvalidated(this, null);
            }
        }

        private void OnDisplayInvalidated(object sender, InvalidateEventArgs e)
        {
            var image = _displayControl?.Image;
            Text = image == null ? string.Empty : $"{image.Width} x {image.Height}";
        }
    }
}

namespace Cognex.VisionPro.UI.Implementation
{
    /// <summary>
    /// The security (licence) layer of the vision library. This stand-in has no licence to check,
    /// so its initialisation never completes.
    /// </summary>
    public static class UIInit
    {
#pragma warning disable CS0067 // Never raised: there is no licence to grant.
        public static event EventHandler<LoadTimes> InitializeComplete;
#pragma warning restore CS0067

        public static void Init(bool showProgress)
        {
        }

        public class LoadTimes : EventArgs
        {
        }
    }
}
