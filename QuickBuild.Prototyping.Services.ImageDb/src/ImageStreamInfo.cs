/*
 * An immutable pair of an image stream's name and numeric id; each database shown reports a single
 * stream, "Source" with id 0.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public readonly struct ImageStreamInfo
    {
        public ImageStreamInfo(string name, int streamId)
        {
            Name = name;
            StreamId = streamId;
        }

        public string Name { get; }
        public int StreamId { get; }
    }
}
