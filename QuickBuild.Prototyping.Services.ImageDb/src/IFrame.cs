/*
 * Defines a frame as an array of acquisition-data items; each frame class shown returns exactly
 * one item.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public interface IFrame
    {
        IAcquisitionData[] Data { get; }
    }
}
