/*
 * Caches the assembly containing this code in a static field.
 */
using System.Reflection;

namespace QuickBuild.Prototyping
{
  public static class AssemblyReference
  {
    public static readonly Assembly Get = Assembly.GetExecutingAssembly();
  }
}
