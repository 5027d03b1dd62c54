/*
 * Each call gives a new StringBuilderAdapter, never a shared one.
 */
namespace App.Core.Adapter;

public class StringBuilderFactory : IStringBuilderFactory
{
    public IStringBuilder CreateStringBuilder() => new StringBuilderAdapter();
}
