/*
 * Exposes the assembly that contains this code as one static value, read once.
 */
using System.Reflection;

namespace QuickBuild.Workspace {
    public static class AssemblyReference {
        public static readonly Assembly Get = Assembly.GetExecutingAssembly();
    }
}
