using System.Diagnostics;

namespace QuickBuild.Services.Implementation
{
    public class ExternalProcessExecutionService : IExternalProcessExecutionService
    {
        private const string GigEConfiguratorFileName = "GigEConfigurator.exe";

        /// <summary>
        /// Throws when the configurator program cannot be started.
        /// </summary>
        public void StartGigEProcess()
        {
            Process.Start(new ProcessStartInfo(GigEConfiguratorFileName) { UseShellExecute = true });
        }
    }
}
