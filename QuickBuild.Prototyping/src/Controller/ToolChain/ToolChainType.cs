/*
 * Pairs a user-facing display name with the type key that ToolChainService matches. Both values
 * are fixed at construction.
 */
namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public class ToolChainType
    {
        public ToolChainType(string displayName, string type)
        {
            DisplayName = displayName;
            Type = type;
        }

        public string DisplayName { get; }
        public string Type { get; }
    }
}
