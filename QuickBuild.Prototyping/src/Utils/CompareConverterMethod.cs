namespace QuickBuild.Prototyping.Utils
{
    /// <summary>
    /// How IntCompareConverter compares the bound value with its Value.
    /// </summary>
    public enum CompareConverterMethod
    {
        Above,
        AboveOrEqual,
        Equal,
        BelowOrEqual,
        Below
    }
}
