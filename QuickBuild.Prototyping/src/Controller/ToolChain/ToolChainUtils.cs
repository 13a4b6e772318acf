/*
 * Declares an empty internal class with no members.
 */
namespace QuickBuild.Prototyping.Controller.ToolChain
{
    class ToolChainUtils
    {
    }
}
