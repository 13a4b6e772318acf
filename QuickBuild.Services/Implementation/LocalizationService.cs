using System;

namespace QuickBuild.Services.Implementation
{
    public class LocalizationChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Tells listeners to reread their texts when the display language changes.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        public event EventHandler<LocalizationChangedEventArgs> LocalizationChanged;
    }
}
