/*
 * Contract for the camera service: a read-only camera list, adding, removing and updating a
 * camera, and asynchronously listing usable frame grabbers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Cognex.Vision.Acquisition;
using QuickBuild.Services;

namespace QuickBuild.Prototyping.Services
{
    public interface ICamerasService : IService
    {
        ReadOnlyObservableCollection<ICameraInfo> CameraInfos { get; }
        void AddCamera(ICameraInfo cameraInfo);
        void RemoveCamera(ICameraInfo cameraInfo);
        void UpdateCamera(ICameraInfo cameraInfo);
        Task<IEnumerable<IFrameGrabber>> GetUsableFrameGrabbers();
    }
}
