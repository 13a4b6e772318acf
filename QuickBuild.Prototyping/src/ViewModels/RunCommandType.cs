namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// Run once, or run continuously until stopped.
    /// </summary>
    public enum RunCommandType
    {
        Run,
        Continuous
    }
}
