using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows;
using Cognex.Filmstrip;
using Cognex.VisionPro;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;

namespace QuickBuild.Prototyping.Views
{
    // ReSharper disable once HollowTypeName
    internal partial class CameraDocumentView
    {
        public CameraDocumentView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// ViewModel is read here without a null check, so it must be assigned before the control
        /// loads. Each load subscribes again, so every handler is removed first to keep a single one.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            ViewModel.Disposing -= ViewModelOnDisposing;
            ViewModel.Disposing += ViewModelOnDisposing;
            
            AcqFifoCtl.Subject = ViewModel.AcqFifo;
            AcqFifoCtl.SubjectChanged -= AcqFifoCtlOnSubjectChanged;
            AcqFifoCtl.SubjectChanged += AcqFifoCtlOnSubjectChanged;

            Display.Image = ViewModel.LastAcquisition;
            Display.Fit(false);
            DisplayStatusBar.DisplayControl = Display;
        }

        private void ViewModelOnDisposing(object sender, EventArgs e)
        {
            // Unsubscribed before the hosts are disposed, so tearing down the acquisition control
            // no longer writes back to the view model, nor a late acquisition to the display.
            AcqFifoCtl.SubjectChanged -= AcqFifoCtlOnSubjectChanged;
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            ViewModel.Disposing -= ViewModelOnDisposing;

            FilmstripControl.Controller = null;
            FilmstripControl.Dispose();
            DisplayHost.Dispose();
            DisplayStatusBarHost.Dispose();
            AcqFifoCtlHost.Dispose();
        }

        private void AcqFifoCtlOnSubjectChanged(object sender, EventArgs e)
        {
            // A cleared subject is ignored, so the view model keeps its last acquisition FIFO.
            if (AcqFifoCtl.Subject == null)
            {
                return;
            }

            ViewModel.AcqFifo = AcqFifoCtl.Subject;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CameraDocumentViewModel.LastAcquisition))
            {
                Display.Image = ViewModel.LastAcquisition;
            }
        }

        /// <summary>
        /// These cast each host's child on every access; the XAML supplies the matching controls.
        /// </summary>
        private DisplayStatusBar DisplayStatusBar => (DisplayStatusBar)DisplayStatusBarHost.Child;

        private Cognex.Vision.Display.DisplayControl Display => (Cognex.Vision.Display.DisplayControl)DisplayHost.Child;

        private AcqFifoCtl AcqFifoCtl => (AcqFifoCtl)AcqFifoCtlHost.Child;
    }
}
