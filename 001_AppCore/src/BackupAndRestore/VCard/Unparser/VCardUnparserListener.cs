using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public class VCardUnparserListener : BaseVCardUnparserListener
    {
        private const string BeginVCard = "BEGIN:VCARD";
        private const string EndVCard = "END:VCARD";
        private const string Version4 = "VERSION:4.0";

        private const string Period = ".";
        private const string Colon = ":";
        private const string Semicolon = ";";
        private const string Comma = ",";
        private const string EqualsSign = "=";


        /// <summary>
        /// Both header lines are written before any content line, because children are visited only
        /// after this hook.
        /// </summary>
        public override void EnterContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.WriteLogicalLine(BeginVCard);
            internetMessageFormatWriter.WriteLogicalLine(Version4);
        }

        public override void LeaveContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.WriteLogicalLine(EndVCard);
        }

        /// <summary>
        /// Every part of the line has been written by the time this runs, so flushing here
        /// completes one content line at a time.
        /// </summary>
        public override void LeaveContext(ContentLineContext contentLineContext,
            IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Flush();
        }

        public override void EnterContext(GroupContext groupContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(EscapeControlCharacter(groupContext.Text));
            internetMessageFormatWriter.Write(Period);
        }

        public override void EnterContext(NameContext nameContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(EscapeControlCharacter(nameContext.Text));
        }

        /// <summary>
        /// The colon separates the name and parameters from a simple value.
        /// </summary>
        public override void EnterContext(TextValueContext textValueContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(Colon);
            internetMessageFormatWriter.Write(EscapeControlCharacter(textValueContext.Text));
        }

        /// <summary>
        /// The name is followed by = and then by the parameter's value, which the walk writes next.
        /// </summary>
        public override void EnterContext(ParameterContext parameterContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(Semicolon);
            internetMessageFormatWriter.Write(parameterContext.Name);
            internetMessageFormatWriter.Write(EqualsSign);
        }

        /// <summary>
        /// Only the colon is written here; the components follow through the head and tail
        /// wrappers.
        /// </summary>
        public override void EnterContext(ListValueContext listValueContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(Colon);
        }
        
        public override void EnterContext(ListTailValueContext listTailValueContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(Semicolon);
        }

        public override void EnterContext(ListComponentHeadContext listHeadContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(EscapeControlCharacter(listHeadContext.Text));
        }

        public override void EnterContext(ListComponentTailContext listTailContext, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            internetMessageFormatWriter.Write(Comma);
            internetMessageFormatWriter.Write(EscapeControlCharacter(listTailContext.Text));
        }

        /// <summary>
        /// Backslash is replaced first so that the backslashes added for semicolons and commas are
        /// not doubled; for example, a;b\c becomes a\;b\\c. Null input stays null.
        /// </summary>
        private static string EscapeControlCharacter(string text)
        {
            foreach (var controlChar in new [] {"\\", Semicolon, Comma})
            {
                text = text?.Replace(controlChar, $"{@"\"}{controlChar}");
            }
            // CRLF is replaced before lone CR and LF, so a Windows line break becomes one \n
            // rather than two. The ?. short-circuits the whole chain on null.
            text = text?.Replace("\r\n", @"\n").Replace("\r", @"\n").Replace("\n", @"\n");
            return text;
        }
    }
}
