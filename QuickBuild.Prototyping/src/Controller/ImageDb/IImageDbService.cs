/*
 * Contract for the service that holds the open image databases and creates, opens or removes one
 * by path.
 */
using System.Collections.ObjectModel;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Services;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public interface IImageDbService : IService
    {
        ReadOnlyObservableCollection<IImageDbController> Databases { get; }
        void NewDatabase(ImageDbInfo dbInfo);
        void OpenDatabase(string databasePath);
        void RemoveDatabase(string databasePath);
    }
}
