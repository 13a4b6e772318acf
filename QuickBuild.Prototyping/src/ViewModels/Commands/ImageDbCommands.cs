using System;
using System.Windows;
using System.Windows.Input;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Services;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels.Commands
{
    public static class ImageDbCommands
    {
        /// <summary>
        /// Lets the user choose a folder or an image file and opens it as an image database; a
        /// path or file that cannot be opened shows why.
        /// </summary>
        public static ICommand GetOpenImageDatabaseCommand(IImageDbService imageDbService, IApplicationUI appUI)
        {
            return ReactiveCommand.Create(() =>
            {
                using var openImageDb = new OpenImageDbViewModel(appUI);
                if (!appUI.Dialogs.Show(openImageDb, ResizeMode.NoResize))
                {
                    return;
                }

                try
                {
                    imageDbService.OpenDatabase(openImageDb.SelectedImageDatabase);
                }
                catch (Exception e) when (e is ArgumentException || e is FileOpenException)
                {
                    appUI.Dialogs.ShowErrorMessage(e.Message);
                }
            });
        }
    }
}
