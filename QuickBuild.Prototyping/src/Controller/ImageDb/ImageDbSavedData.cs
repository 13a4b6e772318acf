/*
 * Persisted form of one open database, with the Id stored as text.
 */
namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public class ImageDbSavedData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DatabasePath { get; set; }
    }
}
