/*
 * Contract for a document controller over one open image database. It covers identity, path, info
 * and state, per-stream metadata, reading, appending and deleting frames, saving, pointing at a
 * new path, and closing, plus a Changed event.
 */
using System;
using Cognex.Desktop.Tools.Docking;
using Cognex.Vision;
using DynamicData.Binding;
using QuickBuild.Prototyping.Services.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public interface IImageDbController : IDocumentController
    {
        event EventHandler Changed;

        IImageDbService Parent { get; }
        string Path { get; }
        Guid Id { get; }
        ImageDbInfo Info { get; }
        ImageDbState State { get; }
        IImageDb ImageDb { get; }

        object GetImage(int frameIndex, int streamIndex);
        ObservableCollectionExtended<ImageDbStreamInfo> StreamInfo { get; }
        ObservableCollectionExtended<FrameAccessor> GetFrameList();
        int AddImage(IImage image);

        void DeleteImage(int[] frameIndexes);
        void Save();
        void Reconfigure(string path);
        void Close();
    }
}
