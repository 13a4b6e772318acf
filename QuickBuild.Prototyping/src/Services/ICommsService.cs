/*
 * Contract exposing whether discrete I/O and a communication card are available, along with device
 * details and the card's error state.
 */
using Cognex.Vision.Comm;

namespace QuickBuild.Prototyping.Services
{
    public interface ICommsService
    {
        bool DioAvailable { get; }
        bool CommCardAvailable { get; }
        Dio DiscreteIo { get; }
        string SerialNumber { get; }
        string DeviceName { get; }
        string FirmwareVersion { get; }
        CommCardErrorConstants ErrorConstants { get; }
    }
}
