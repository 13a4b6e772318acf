/*
 * Contract for one camera shown as a document. It covers identity, acquisition FIFO, connection
 * and load status, model, serial number, interface name, saved file name, and an optional
 * filmstrip source id.
 */
using System;
using Cognex.Desktop.Tools.Docking;
using Cognex.Vision.Acquisition;

namespace QuickBuild.Prototyping.Services
{
    public interface ICameraInfo : IDocumentController
    {
        ICamerasService Parent { get; }

        Guid Id { get; }
        IAcqFifo AcqFifo { get; set; }
        bool IsConnected { get; set; }
        string Model { get; }
        string Name { get; set; }
        bool IsLoaded { get; }
        Guid? FilmstripSourceId { get; set; }

        string SerialNumber { get; }
        string InterfaceName { get; }
        string SavedFileName { get; }
    }
}
