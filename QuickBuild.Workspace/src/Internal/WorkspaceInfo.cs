/*
 * Holds two text values, App and Version, with no behaviour of its own.
 */
namespace QuickBuild.Workspace.Internal {
    public class WorkspaceInfo {
        public string App { get; set; }

        public string Version { get; set; }
    }
}
