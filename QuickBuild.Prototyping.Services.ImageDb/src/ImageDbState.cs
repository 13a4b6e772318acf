/*
 * Lists the states an image database can be in; Failed is the first member, so it is also the
 * default value.
 */
namespace QuickBuild.Prototyping.Services.ImageDb
{
    public enum ImageDbState
    {
        Failed,
        Closed,
        Read,
        Write,
        Update
    }
}
