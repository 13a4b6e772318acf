/*
 * Keeps one configuration row per image-typed input pin of a tool chain and pushes each row's
 * chosen image source back into the chain. ToolBlockInputConfig mirrors a pin's name and holds the
 * selected source, looking it up again when the provider's source list changes. The view model
 * builds these rows from the chain's inputs with DynamicData and disposes rows whose pins leave
 * the list. Whenever a row's name or source changes, it calls SetImageSource with that row's name
 * and source id.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Controller.ToolChain;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels
{
    public partial class ToolBlockInputConfig : ReactiveObject, IDisposable
    {
        private readonly IImageSourceProvider _imageSourceProvider;
        private readonly ToolChainPin _pin;

        public ToolBlockInputConfig(IImageSourceProvider imageSourceProvider, ToolChainPin pin)
        {
            _imageSourceProvider = imageSourceProvider;
            // When the provider is null or has no source list, no refresh subscription is made.
            if (_imageSourceProvider?.AvailableSources != null)
            {
                ((INotifyCollectionChanged)_imageSourceProvider.AvailableSources).CollectionChanged += OnCollectionChanged;
            }

            _pin = pin;
            if(_pin != null)
            {
                _pin.PropertyChanged += Pin_PropertyChanged;
                // Name starts from the pin and then follows its PropertyChanged events, whichever
                // property raised them.
                Name = _pin.Name;
            }
        }
        
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When the source list changes, the current id is looked up again so SourceInfo refers
            // to the provider's entry for that id; with no id it stays null.
            SourceInfo = SourceId == null ? null : _imageSourceProvider.GetImageSourceInfo((Guid)SourceId);
        }

        private void Pin_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Name = ((ToolChainPin)sender).Name;
        }

        [Reactive]
        public partial string Name { get; set; }

        /// <summary>
        /// SourceId is derived from SourceInfo, so setting it replaces SourceInfo with the
        /// provider's entry for that id, and setting null clears it.
        /// </summary>
        public Guid? SourceId
        {
            get => SourceInfo?.SourceId;
            set => SourceInfo = value == null ? null : _imageSourceProvider.GetImageSourceInfo(value.Value);
        }

        [Reactive] public partial ImageSourceInfo SourceInfo { get; set; }

        public void Dispose()
        {
            if(_imageSourceProvider?.AvailableSources != null)
            {
                ((INotifyCollectionChanged)_imageSourceProvider.AvailableSources).CollectionChanged -= OnCollectionChanged;
            }
            if(_pin != null)
            {
                _pin.PropertyChanged -= Pin_PropertyChanged;
            }
        }
    }

    public class ToolBlockInputConfigViewModel : ReactiveObject, IDisposable
    {
        private readonly ReadOnlyObservableCollection<ToolBlockInputConfig> _toolBlockInputs;
        private readonly IToolChainController _toolChain;
        private readonly IImageSourceProvider _imageSourceProvider;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ToolBlockInputConfigViewModel(IToolChainController toolChain, IImageSourceProvider imageSourceProvider)
        {
            _toolChain = toolChain;
            _imageSourceProvider = imageSourceProvider;
            // Only pins whose type string is the image type become rows; DisposeMany disposes a
            // row when its pin is removed or replaced, and Bind keeps Inputs in step with the
            // filtered list.
            toolChain.ToolChain.Inputs.ToObservableChangeSet()
                .Filter(x => x.Type == "Cognex::Vision::IImage")
                .Transform(CreateConfig)
                .DisposeMany()
                .Bind(out _toolBlockInputs)
                .Subscribe()
                .DisposeWith(_disposables);

            // The true flag also emits current values, so each new row's source is sent to the
            // chain as soon as the row appears, not only on later edits.
            Inputs.ToObservableChangeSet()
                .WhenPropertyChanged(x => x.SourceInfo, true)
                .Subscribe(x => toolChain.SetImageSource(x.Sender.Name, x.Value?.SourceId))
                .DisposeWith(_disposables);
            
            // A rename sends the row's current source again under the new name.
            Inputs.ToObservableChangeSet()
                .WhenPropertyChanged(x => x.Name, true)
                .Subscribe(x => toolChain.SetImageSource(x.Value, x.Sender.SourceId))
                .DisposeWith(_disposables);
        }

        public ReadOnlyObservableCollection<ToolBlockInputConfig> Inputs => _toolBlockInputs;

        private ToolBlockInputConfig CreateConfig(ToolChainPin pin)
        {
            // A source already set in the chain for this pin name wins; otherwise the first image
            // database source is chosen, or null if the provider has none.
            var (found, source) = _toolChain.TryGetSource(pin.Name);
            return new ToolBlockInputConfig(_imageSourceProvider, pin)
            {
                SourceInfo = found
                    ? source
                    : _imageSourceProvider.AvailableSources.FirstOrDefault(c =>
                        c.SourceType == ImageSourceType.ImageDatabase)
            };
        }

        public void Dispose()
        {
            // Each config holds event subscriptions on the provider and its pin. A config is
            // released when its pin goes, and every remaining one here.
            foreach (var toolBlockInput in Inputs)
            {
                toolBlockInput.Dispose();
            }

            // Ends the pipelines, so later pin, name or source changes no longer reach the rows or
            // the chain.
            _disposables.Dispose();
        }
    }
}
