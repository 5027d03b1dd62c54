/*
 * Wraps a System.Text.StringBuilder behind IStringBuilder; Append returns the adapter itself, so
 * calls can chain.
 */
using System.Text;

namespace App.Core.Adapter;

public class StringBuilderAdapter : IStringBuilder
{
    private readonly StringBuilder _stringBuilder = new();

    public IStringBuilder Append(string value)
    {
        _stringBuilder.Append(value);
        return this;
    }

    public override string ToString() => _stringBuilder.ToString();
}
