/*
 * Holds one camera's identity, its acquisition FIFO, its film-strip source and the name of its
 * saved settings file; CamerasService builds these when loading a workspace. Name and IsConnected
 * raise change notifications through the ReactiveUI source generator. Of the other properties,
 * only the FIFO, film-strip source and saved file name can change after construction.
 */
using System;
using Cognex.Desktop.Tools.Docking;
using Cognex.Vision.Acquisition;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.Services
{
    public partial class CameraInfo : ReactiveObject, ICameraInfo, IDocumentController
    {
        public CameraInfo(ICamerasService parent, Guid id, IAcqFifo acqFifo, string model, string name, string serialNumber, string interfaceName,
            bool isConnected, Guid? filmstripSourceId = null, string savedFileName = null)
        {
            Model = model;
            Id = id;
            Name = name;
            SerialNumber = serialNumber;
            InterfaceName = interfaceName;
            SavedFileName = savedFileName;
            FilmstripSourceId = filmstripSourceId;
            AcqFifo = acqFifo;
            IsConnected = isConnected;
            // IsLoaded copies the connection state given at construction and has no setter, so a
            // camera created disconnected stays unloaded even if IsConnected later turns true.
            IsLoaded = isConnected;
            Parent = parent;
        }

        public ICamerasService Parent { get; }

        public Guid Id { get; }

        public IAcqFifo AcqFifo { get; set; }

        [Reactive]
        public partial bool IsConnected { get; set; }
        public string Model { get; }

        public string SerialNumber { get; }

        public string InterfaceName { get; }

        [Reactive]
        public partial string Name { get; set; }

        public bool IsLoaded { get; }

        public Guid? FilmstripSourceId { get; set; }

        public string SavedFileName { get; set; }
    }
}
