/*
 * Defines lookup of metadata values by string key, with each value returned as an untyped object.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public interface IMetadata
    {
        object GetMetadata(string key);
    }
}
