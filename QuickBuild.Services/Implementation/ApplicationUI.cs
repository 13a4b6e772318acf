/*
 * Bundles the application's UI services, which are set once at construction, together with a
 * reactive window title. It can also show any object in a modal Windows Forms property grid for
 * editing.
 */
using System.Windows.Forms;
using QuickBuild.Services.Dialog;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Services.Implementation
{
    public partial class ApplicationUI : ReactiveObject, IApplicationUI
    {
        public ApplicationUI(IDialogService dialogs, IBusyIndicatorService busyIndicator, ILocalizationService localizationService, IDocumentService documents)
        {
            Dialogs = dialogs;
            BusyIndicator = busyIndicator;
            LocalizationService = localizationService;
            Documents = documents;
        }

        [Reactive] public partial string Title { get; set; }
        public IDialogService Dialogs { get; }
        public IBusyIndicatorService BusyIndicator { get; }
        public ILocalizationService LocalizationService { get; }
        public IDocumentService Documents { get; }

        /// <summary>
        /// Shows the object's properties in a property grid, in a modal window.
        /// </summary>
        public void ShowObjectEditor(object editedObject)
        {
            // Titled with the object's ToString. The using disposes the form once the modal dialog
            // closes.
            using var form = new Form { Text = editedObject.ToString(), Width = 420, Height = 600, StartPosition = FormStartPosition.CenterScreen };
            // The grid fills the form and writes changes straight to the object, with no OK or
            // cancel step.
            form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = editedObject });
            form.ShowDialog();
        }
    }
}
