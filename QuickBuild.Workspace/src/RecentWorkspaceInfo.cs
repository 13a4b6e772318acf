/*
 * Records one recent workspace: its path and the time it was last accessed.
 */
using System;

namespace QuickBuild.Workspace {
    public class RecentWorkspaceInfo {

        public string WorkspacePath { get; set; }

        public DateTime LastAccessTime { get; set; }
    }
}
