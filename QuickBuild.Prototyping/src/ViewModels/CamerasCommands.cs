using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    public static class CamerasCommands
    {
        /// <summary>
        /// Lets the user choose one of the usable cameras and adds it with a new id, a FIFO for its
        /// compatible video format and a name no other camera has.
        /// </summary>
        public static ICommand AddCameraCommand(ICamerasService camerasService, ICameraIcons cameraIcons, IImageDbService imageDbService, IApplicationUI appUI)
        {
            return ReactiveCommand.CreateFromTask(async () =>
            {
                var frameGrabbers = (await camerasService.GetUsableFrameGrabbers()).ToArray();
                if (frameGrabbers.Length == 0)
                {
                    appUI.Dialogs.ShowErrorMessage(Properties.Resources.NoUsableFrameGrabberMessage);
                    return;
                }

                using var addCamera = new AddCameraViewModel(frameGrabbers);
                if (!appUI.Dialogs.Show(addCamera, ResizeMode.NoResize))
                {
                    return;
                }

                var frameGrabber = addCamera.SelectedFrameGrabber;
                var acqFifo = frameGrabber.CreateAcqFifo(frameGrabber.GetCompatibleVideoFormat());
                camerasService.AddCamera(new CameraInfo(camerasService, Guid.NewGuid(), acqFifo, frameGrabber.Name,
                    GetUniqueCameraName(camerasService, frameGrabber.Name), frameGrabber.SerialNumber, frameGrabber.Interface, true));
            });
        }

        /// <summary>
        /// The name itself when no camera has it, otherwise the name with the first free number,
        /// starting at 2.
        /// </summary>
        private static string GetUniqueCameraName(ICamerasService camerasService, string name)
        {
            var uniqueName = name;
            for (var number = 2; camerasService.CameraInfos.Any(c => c.Name == uniqueName); number++)
            {
                uniqueName = $"{name} {number}";
            }

            return uniqueName;
        }
    }
}
