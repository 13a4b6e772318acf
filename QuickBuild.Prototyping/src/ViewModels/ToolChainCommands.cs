/*
 * Builds commands that create or load tool blocks through the tool chain service and open each one
 * as a document. The two private extension methods produce case-insensitive unique names. A static
 * handler is raised around the add command so listeners can track when it starts and ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Prototyping.Properties;
using QuickBuild.Services;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    public static class ToolChainCommands
    {
        /// <summary>
        /// A public static field rather than an event, raised with a null sender: true before the
        /// add command's work and false after it.
        /// </summary>
        public static EventHandler<bool> IsCommandRunning;

        public static ICommand CreateAddToolBlockCommand(IToolChainService service, IImageSourceProvider imageSourceProvider, IImageDbService imageDbService, IApplicationUI appUI)
        {
            return ReactiveCommand.Create(() =>
            {
                IsCommandRunning?.Invoke(null, true);
                var name = service.GetUniqueToolChainName("ToolBlock");
                service.Add(name, "ToolBlock");
                // Looks up the created controller by exact, case-sensitive name; First throws if
                // none matches.
                var controller = service.ToolChains.First(x => x.Name == name);
                appUI.Documents.AddDocument(new ToolBlockDocumentViewModel(controller, imageSourceProvider, imageDbService, appUI, null));
                IsCommandRunning?.Invoke(null, false);
            });
        }

        public static ICommand CreateOpenToolBlockCommand(IToolChainService service, IImageSourceProvider imageSourceProvider, IImageDbService imageDbService, IApplicationUI appUI)
        {
            return ReactiveCommand.Create(() =>
            {
                try
                {
                    (string selectedPath, bool ok) = appUI.Dialogs.SelectFileToOpen("ToolBlock Binary (.vpp) | *.vpp", "", "");
                    if (ok)
                    {
                        // Any failure in this block is reported as an error message: a failed
                        // load, a file holding a type other than ToolBlock, or a missing
                        // controller.
                        var loaded = (Cognex.Vision.Framework.ToolBlock)Cognex.Vision.Serializer.LoadObjectFromFile(selectedPath);
                        // A clash is checked case-insensitively. On a clash, the text after the
                        // last dot is stripped before numbering, so a loaded name "Cam.Left"
                        // becomes "Cam1" when "Cam1" is free.
                        var name = service.LoadedNameExists(loaded.Name) ? service.GetUniqueToolChainName(Path.GetFileNameWithoutExtension(loaded.Name)) : loaded.Name;

                        service.Open(name, "ToolBlock", selectedPath);
                        var controller = service.ToolChains.First(x => x.Name == name);
                        appUI.Documents.AddDocument(new ToolBlockDocumentViewModel(controller, imageSourceProvider, imageDbService, appUI, null));
                    }
                }
                catch (Exception e)
                {
                    appUI.Dialogs.ShowErrorMessage(string.Format(Properties.Resources.ToolChainCommandOpenError, e.Message));
                }
            });
        }

        private static bool LoadedNameExists(this IToolChainService service, string name)
        {
            return service.ToolChains.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A number is always appended, even when the bare name is free. For example, with
        /// "ToolBlock1" and "toolblock2" present, 1 and 2 match case-insensitively and "ToolBlock3"
        /// is returned.
        /// </summary>
        private static string GetUniqueToolChainName(this IToolChainService service, string name)
        {
            var idx = 1;
            while (service.ToolChains.Any(x => string.Equals(x.Name, name + idx, StringComparison.OrdinalIgnoreCase)))
                ++idx;
            return name + idx;
        }
    }
}
