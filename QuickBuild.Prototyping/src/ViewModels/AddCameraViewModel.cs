/*
 * Dialog view model that offers the given frame grabbers and ties the OK button to the selection:
 * OK is enabled exactly when SelectedFrameGrabber is not null. The subscription that does this
 * lives in _disposables and ends with Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Cognex.Vision.Acquisition;
using DynamicData.Binding;
using QuickBuild.Services.Dialog;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// Dialog for choosing the camera to add; OK is enabled once one is chosen.
    /// </summary>
    public sealed partial class AddCameraViewModel : DialogViewModelBase, IDisposable
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public AddCameraViewModel(IReadOnlyList<IFrameGrabber> frameGrabbers)
        {
            WindowTitle = Properties.Resources.AddCameraWindowTitle;
            FrameGrabbers = frameGrabbers;
            // WhenPropertyChanged also reports the starting value, so OK begins disabled while
            // nothing is selected.
            this.WhenPropertyChanged(x => x.SelectedFrameGrabber)
                .Subscribe(x => IsOkActionEnabled = x.Value != null)
                .DisposeWith(_disposables);
        }

        public IReadOnlyList<IFrameGrabber> FrameGrabbers { get; }

        [Reactive] public partial IFrameGrabber SelectedFrameGrabber { get; set; }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
