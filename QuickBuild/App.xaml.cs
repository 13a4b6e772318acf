/*
 * Starts the application. It sets up ReactiveUI with the dispatcher as its main-thread scheduler
 * and registers the views of the workspace and prototyping assemblies. It then builds a
 * System.Composition container from conventions over the types of four assemblies plus
 * DockingViewModel. From that container it registers each context-menu item with the global
 * context menu, shows the shared MainWindow and, after that, initializes the security view model
 * with the busy indicator. The container is disposed on exit.
 */
using System;
using System.Composition.Convention;
using System.Composition.Hosting;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using Cognex.Desktop.Tools.Context;
using Cognex.Desktop.Tools.Context.MenuItems;
using Cognex.Desktop.Tools.Docking;
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Prototyping.ViewModels;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Workspace.Explorer;
using ReactiveUI;
using Splat;

namespace QuickBuild
{
    /// <summary>
    /// Composes the services, the workspace and the prototyping module, shows the main window and
    /// starts the security layer.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The workspace services load and save in this order.
        /// </summary>
        private static readonly string[] WorkspaceServiceOrder = { "CamerasService", "ImageDbService", "ToolChainService" };

        private CompositionHost _container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Locator.CurrentMutable.InitializeReactiveUI();
            // The scheduler is set before the container is built, so the view models it composes
            // already schedule their main-thread work on this dispatcher.
            RxApp.MainThreadScheduler = DispatcherScheduler.Current;
            Locator.CurrentMutable.RegisterViewsForViewModels(Workspace.AssemblyReference.Get);
            Locator.CurrentMutable.RegisterViewsForViewModels(Prototyping.AssemblyReference.Get);

            _container = CreateContainer();
            foreach (var menuItem in _container.GetExports<IContextMenuItem>())
            {
                GlobalContextMenu.Register(menuItem);
            }

            MainWindow = _container.GetExport<MainWindow>();
            MainWindow.Show();

            _container.GetExport<SecurityViewModel>().Initialize(_container.GetExport<IBusyIndicatorService>());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null check covers an exit without a container, such as when startup failed
            // before CreateContainer returned.
            _container?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// The parts' own Export and Import attributes, and for the rest: one shared instance of
        /// each service under its interfaces, and every root node, menu action and context-menu
        /// item.
        /// </summary>
        private static CompositionHost CreateContainer()
        {
            // Own interfaces are those in a namespace starting with QuickBuild, so parts are not
            // exported under library interfaces such as IDisposable or INotifyPropertyChanged.
            static bool IsOwnInterface(Type type) => type.Namespace?.StartsWith("QuickBuild", StringComparison.Ordinal) == true;

            var conventions = new ConventionBuilder();
            // Every type in SettingsService's namespace that implements an own interface is
            // exported under each of its own interfaces as one shared instance; for example,
            // SettingsService is exported as ISettingsService.
            conventions.ForTypesMatching(t => t.Namespace == typeof(SettingsService).Namespace && t.GetInterfaces().Any(IsOwnInterface))
                .ExportInterfaces(IsOwnInterface).Shared();
            // IService types in any scanned assembly get the same treatment, so each service is
            // one shared instance under its QuickBuild interfaces.
            conventions.ForTypesDerivedFrom<IService>().ExportInterfaces(IsOwnInterface).Shared();
            conventions.ForType<CameraIcons>().Export<ICameraIcons>().Shared();
            conventions.ForTypesDerivedFrom<IRootExplorerNode>().Export<IRootExplorerNode>().Shared();
            conventions.ForTypesDerivedFrom<IMenuAction>().Export<IMenuAction>().Shared();
            conventions.ForTypesDerivedFrom<IContextMenuItem>().Export<IContextMenuItem>().Shared();
            conventions.ForType<ExplorerViewModel>().Export().Shared();
            conventions.ForType<DockingViewModel>().Export().Shared();
            conventions.ForType<MainWindow>().Export().Shared();

            // DockingViewModel comes from the library, so it is appended by hand. OrderBy is a
            // stable sort keyed by the simple type name's index in WorkspaceServiceOrder. Types
            // not listed get -1 and keep their found order ahead of the rest, followed by
            // CamerasService (0), ImageDbService (1) and ToolChainService (2).
            var parts = new[] { typeof(SettingsService).Assembly, Workspace.AssemblyReference.Get, Prototyping.AssemblyReference.Get, typeof(App).Assembly }
                .SelectMany(a => a.DefinedTypes)
                .Select(t => t.AsType())
                .Append(typeof(DockingViewModel))
                .OrderBy(t => Array.IndexOf(WorkspaceServiceOrder, t.Name));
            return new ContainerConfiguration().WithParts(parts, conventions).CreateContainer();
        }
    }
}
