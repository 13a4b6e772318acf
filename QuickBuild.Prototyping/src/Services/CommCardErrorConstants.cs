/*
 * Error states that a comms service reports for its communication card.
 */
namespace QuickBuild.Prototyping.Services
{
    public enum CommCardErrorConstants
    {
        None,
        HardwareInUse,
        IncompatibleFirmware,
        Unknown,
    }
}
