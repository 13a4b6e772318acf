/*
 * Yields default paths for new workspaces: a parent folder settled once at type initialization,
 * and a numbered child folder that is not yet on disk.
 */
using System;
using System.IO;

namespace QuickBuild.Workspace {
    public static class DefaultWorkspacePath {
        static readonly string PathEnd = @"VisionVendor\QuickBuild\Workspaces";
        static readonly string DirName = "MyWorkspace";
        static readonly string ParentDir;

        static DefaultWorkspacePath() {
            string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            ParentDir = docsPath;

            // If creating the subfolder fails or throws, the parent stays as Documents itself.
            try {
                var dirInfo = Directory.CreateDirectory(Path.Combine(docsPath, PathEnd));

                if (dirInfo.Exists) {
                    ParentDir = dirInfo.FullName;
                }
            }
            catch (Exception) {
            }
        }

        public static string Next {
            get {
                string path;
                var num = 1;
                // Probes MyWorkspace1, MyWorkspace2 and so on, and returns the first missing path
                // without creating it. Repeated calls therefore give the same path until that
                // folder exists.
                do {
                    path = Path.Combine(ParentDir, $"{DirName}{num++}");
                } while (Directory.Exists(path));

                return path;
            }
        }
    }
}
