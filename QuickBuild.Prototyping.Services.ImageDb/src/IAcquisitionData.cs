/*
 * Defines one acquired data item: an untyped payload together with its metadata.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public interface IAcquisitionData
    {
        IMetadata Metadata { get; }
        object GetAcquisitionData();
    }
}
