using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Cognex.Desktop.Tools.Docking;
using QuickBuild.Services.Dialog;
using QuickBuild.Services.Implementation;

namespace QuickBuild.Services
{
    public interface IService : IDisposable
    {
    }

    /// <summary>
    /// A service whose state is kept in the workspace folder.
    /// </summary>
    public interface IWorkspaceService : IService
    {
        void New();
        bool CanLoad(string workspacePath);
        Task Load(string workspacePath);
        void Save(string workspacePath);
    }

    /// <summary>
    /// Typed user settings by key; a key never stored gives the type's default.
    /// </summary>
    public interface ISettingsService
    {
        T RestoreUserSetting<T>(string key);
        void StoreUserSetting<T>(string key, T value);
    }

    public interface ILocalizationService
    {
        event EventHandler<LocalizationChangedEventArgs> LocalizationChanged;
    }

    public interface IBusyIndicatorService : INotifyPropertyChanged
    {
        bool IsBusy { get; }
        string BusyMessage { get; }
        void SetBusyState(string message);
        void ClearBusyState();
    }

    /// <summary>
    /// The open documents; a document is known by its ContentId.
    /// </summary>
    public interface IDocumentService : INotifyPropertyChanged
    {
        IDocumentViewModel CurrentDocument { get; }
        void AddDocument(IDocumentViewModel document);
        void RemoveDocument(string contentId);
    }

    public interface IApplicationUI : INotifyPropertyChanged
    {
        string Title { get; set; }
        IDialogService Dialogs { get; }
        IBusyIndicatorService BusyIndicator { get; }
        ILocalizationService LocalizationService { get; }
        IDocumentService Documents { get; }
        void ShowObjectEditor(object editedObject);
    }

    public interface IExternalProcessExecutionService
    {
        void StartGigEProcess();
    }

    public interface ISecurityService
    {
        void Initialize(IBusyIndicatorService busyIndicator);
    }
}
