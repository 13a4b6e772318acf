using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json;
using QuickBuild.Services;
using QuickBuild.Services.Dialog;

namespace QuickBuild.Tests
{
    /// <summary>
    /// The shell as the tests need it: a window title and no dialogs, busy indicator or documents.
    /// </summary>
    public class TestApplicationUI : IApplicationUI
    {
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public string Title { get; set; }
        public IDialogService Dialogs => null;
        public IBusyIndicatorService BusyIndicator => null;
        public ILocalizationService LocalizationService => null;
        public IDocumentService Documents => null;
        public void ShowObjectEditor(object editedObject)
        {
        }
    }

    /// <summary>
    /// User settings kept in memory as JSON, so a stored value comes back as a copy.
    /// </summary>
    public class TestSettingsService : ISettingsService
    {
        public Dictionary<string, string> Stored { get; } = new Dictionary<string, string>();

        public T RestoreUserSetting<T>(string key) => Stored.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : default;

        public void StoreUserSetting<T>(string key, T value) => Stored[key] = JsonSerializer.Serialize(value);
    }
}
