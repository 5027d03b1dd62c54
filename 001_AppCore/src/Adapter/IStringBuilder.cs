namespace App.Core.Adapter;

/// <summary>
/// A mutable string, wrapped so that writers can be tested with a substitute.
/// </summary>
public interface IStringBuilder
{
    IStringBuilder Append(string value);

    string ToString();
}
