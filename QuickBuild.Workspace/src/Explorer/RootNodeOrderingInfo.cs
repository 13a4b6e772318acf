/*
 * Holder for a map from string keys to booleans; construction leaves the map empty, not null.
 */
using System.Collections.Generic;

namespace QuickBuild.Workspace.Explorer
{
    public class RootNodeOrderingInfo
    {
        public Dictionary<string, bool> RootNodeOrderings { get; set; }

        public RootNodeOrderingInfo()
        {
            RootNodeOrderings = new Dictionary<string, bool>();
        }
    }
}
