/*
 * Creates the image database object for a given path.
 */
using QuickBuild.Prototyping.Services.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public interface IImageDbFactory
    {
        IImageDb GetImageDb(string databasePath);
    }
}
