/*
 * Presents one image database as a docked document whose body is a filmstrip. The constructor sets
 * up the view model factories and a data template for the acquisition preview, takes title, icon
 * and content id from the controller, and builds a filmstrip controller over a subject whose
 * source is that controller. The title follows controller renames and the icon follows the
 * database's Changed event. ContentId is the controller Id as text, which lets the explorer find
 * and remove this document by that Id. Dispose raises Disposing, then detaches and releases
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;
using Cognex.Desktop.Tools.Docking;
using Cognex.Filmstrip;
using Cognex.Filmstrip.Preview;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Prototyping.ViewModels.Filmstrip;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;

namespace QuickBuild.Prototyping.ViewModels
{
    public class ImageDbDocumentViewModel : DocumentViewModel
    {
        
        private readonly IImageDbController _imageDbController;

        /// <summary>
        /// Owns the filmstrip subject, the filmstrip controller and the name subscription; Dispose
        /// releases them together.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        

        /// <summary>
        /// Raised at the start of Dispose, before base cleanup and before the filmstrip is
        /// released, so listeners still see a live document.
        /// </summary>
        public event EventHandler Disposing;

        public ImageDbDocumentViewModel(IImageDbController imageDbController) : base(null)
        {
            _disposables = new CompositeDisposable();
            
            ViewModelFactory = new ImageDbViewModelFactory();
            
            // Maps the acquisition preview view model type to a template that builds an
            // ImageDbAcquisitionPreviewTemplate control for it.
            var templates = new Dictionary<Type, DataTemplate>();
            var acquisitionPreviewTemplate = new DataTemplate
            {
                DataType = typeof(ImageDbAcquisitionPreviewViewModel),
                VisualTree = new FrameworkElementFactory(typeof(ImageDbAcquisitionPreviewTemplate))
            };
            templates.Add(typeof(ImageDbAcquisitionPreviewViewModel), acquisitionPreviewTemplate);

            Templates = templates;

            PreviewViewModelFactory = new ImageDbPreviewViewModelFactory();
            
            _imageDbController = imageDbController;
            Title = imageDbController.Name;
            IconSource = UpdateIcon(_imageDbController.State);
            ContentId = _imageDbController.Id.ToString();
            
            // The handler is attached only when a database exists, and Dispose detaches it under
            // the same null check.
            if(_imageDbController.ImageDb != null)
                _imageDbController.ImageDb.Changed += ImageDbOnChanged;

            var factory = new ImageDbFilmstripFactory();
            // The subject receives this document and the controller as its source; both it and the
            // filmstrip controller are disposed with _disposables.
            var subject = new ImageDbFilmstripSubject(this)
            {
                Source = imageDbController
            }.DisposeWith(_disposables);
            Controller = new Cognex.Filmstrip.Controller(factory) { Subject = subject }.DisposeWith(_disposables);

            _imageDbController.WhenPropertyChanged(x => x.Name).Subscribe(x =>
            {
                Title = x.Value;
            }).DisposeWith(_disposables);

            // ToolTip is copied once from the title here, so later renames update Title but leave
            // ToolTip as it was.
            ToolTip = Title;
        }

        private void ImageDbOnChanged(object sender, EventArgs e)
        {
            IconSource = UpdateIcon(_imageDbController.State);
        }


        /// <summary>
        /// Update the icon based on the state
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage UpdateIcon(ImageDbState state)
        {
            // Static so the explorer node can pick the same icon for a state; each call creates a
            // new BitmapImage.
            System.Windows.Media.Imaging.BitmapImage icon;
            // Failed shows the missing icon; any unlisted state falls through to the read-write
            // icon.
            switch (state)
            {
                case ImageDbState.Failed:
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/QuickBuild.Prototyping;component/Images/DatabaseMissing_20x.png"));
                    break;
                case ImageDbState.Read:
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/QuickBuild.Prototyping;component/Images/DatabaseReadonly_20x.png"));
                    break;
                case ImageDbState.Update:
                case ImageDbState.Write:
                default:
                    icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/QuickBuild.Prototyping;component/Images/DatabasePerformance_20x.png"));
                    break;  
            }

            return icon;
        }
        
        public Cognex.Filmstrip.Controller Controller { get; }
        public IViewModelFactory ViewModelFactory { get; }
        public IDictionary<Type, DataTemplate> Templates { get; }
        public IAcquisitionPreviewViewModelFactory PreviewViewModelFactory { get; }

        public override void Dispose()
        {
            Disposing?.Invoke(this, EventArgs.Empty);
            base.Dispose();
            
            if(_imageDbController.ImageDb != null)
                _imageDbController.ImageDb.Changed -= ImageDbOnChanged;
            
            _disposables.Dispose();
        }

    }
}
