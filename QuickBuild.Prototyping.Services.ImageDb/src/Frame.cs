/*
 * Declares a public class named Frame that has no members.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public class Frame
    {
    }
}
