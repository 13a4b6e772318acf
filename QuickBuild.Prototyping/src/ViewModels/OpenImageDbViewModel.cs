/*
 * Backs a dialog where the user picks an image database as either a folder or an image file. Both
 * commands store the chosen path in SelectedImageDatabase only when the picker reports success,
 * and a subscription keeps the OK action enabled only while that path holds non-whitespace text.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using DynamicData.Binding;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Services;
using QuickBuild.Services.Dialog;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels
{
    public sealed partial class OpenImageDbViewModel : DialogViewModelBase, IDisposable
    {
        private CompositeDisposable _disposables = new CompositeDisposable();
        
        public OpenImageDbViewModel(IApplicationUI appUI)
        {
            WindowTitle = Properties.Resources.SelectImageDatabaseWindowTitle;
            
            SelectDirectory = ReactiveCommand.Create(() =>
            {
                // A cancelled picker leaves the previous selection as it was.
                var (folderPath, dialogResult) = appUI.Dialogs.SelectDirectory("");        
                if (dialogResult)
                {
                    SelectedImageDatabase = folderPath;
                }
            });
            
            SelectImageFile = ReactiveCommand.Create(() =>
            {
                // The picker uses the general filter from ImageFileExtensions; a cancelled picker
                // keeps the earlier selection.
                var (filePath, dialogResult) = appUI.Dialogs.SelectFileToOpen(ImageFileExtensions.Instance.GeneralFilter);
                if (dialogResult)
                {
                    SelectedImageDatabase = filePath;
                }
            });
            
            // For example, a path made only of spaces leaves OK disabled; the subscription is
            // released in Dispose.
            this.WhenPropertyChanged(x => x.SelectedImageDatabase).Subscribe(x =>
            {
                IsOkActionEnabled = !string.IsNullOrWhiteSpace(x.Value);
            }).DisposeWith(_disposables);
        }

        [Reactive]
        public partial string SelectedImageDatabase { get; set; }
        
        public System.Windows.Input.ICommand SelectDirectory { get; }
        
        public System.Windows.Input.ICommand SelectImageFile { get; }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
