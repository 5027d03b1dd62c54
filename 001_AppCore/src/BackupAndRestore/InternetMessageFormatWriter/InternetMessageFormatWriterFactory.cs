/*
 * Creates writers that share the injected token provider and line folder, while each writer gets
 * its own builder from IStringBuilderFactory.
 */
using App.Core.Adapter;

namespace App.Core.BackupAndRestore.InternetMessageFormatWriter;

public class InternetMessageFormatWriterFactory : IInternetMessageFormatWriterFactory
{
    private readonly IStringBuilderFactory _stringBuilderFactory;
    private readonly IInternetMessageFormatLexicalTokenProvider _internetMessageFormatLexicalTokenProvider;
    private readonly IInternetMessageFormatLogicalLineFolder _internetMessageFormatLogicalLineFolder;

    public InternetMessageFormatWriterFactory(
        IStringBuilderFactory stringBuilderFactory,
        IInternetMessageFormatLexicalTokenProvider internetMessageFormatLexicalTokenProvider,
        IInternetMessageFormatLogicalLineFolder internetMessageFormatLogicalLineFolder)
    {
        _stringBuilderFactory = stringBuilderFactory;
        _internetMessageFormatLexicalTokenProvider = internetMessageFormatLexicalTokenProvider;
        _internetMessageFormatLogicalLineFolder = internetMessageFormatLogicalLineFolder;
    }

    /// <summary>
    /// Use one writer per document, because a writer keeps its appended text and any buffered
    /// content, so reusing it would add to earlier output.
    /// </summary>
    public IInternetMessageFormatWriter CreateWriter() =>
        new InternetMessageFormatWriter(
            _stringBuilderFactory.CreateStringBuilder(),
            _internetMessageFormatLexicalTokenProvider,
            _internetMessageFormatLogicalLineFolder);
}
