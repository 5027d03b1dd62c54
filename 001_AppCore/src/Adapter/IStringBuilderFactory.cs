namespace App.Core.Adapter;

public interface IStringBuilderFactory
{
    /// <summary>
    /// Each call gives a new, empty builder.
    /// </summary>
    IStringBuilder CreateStringBuilder();
}
