/*
 * One named parameter of a content line. The name is a plain string, while Value can be any
 * context and is the sole child. The listener writes ;NAME= on entering, and the unparser then
 * writes the value after it, so a component whose head is work gives ;TYPE=work.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ParameterContext : IVCardContext
    {
        public ParameterContext(string name, IVCardContext value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public IVCardContext Value { get; }

        public IEnumerable<IVCardContext> Children
        {
            get { return new[] { Value }; }
        }

        public void EnterContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.EnterContext(this, internetMessageFormatWriter);
        }

        public void LeaveContext(IVCardUnparserListener vCardUnparserListener, IInternetMessageFormatWriter internetMessageFormatWriter)
        {
            vCardUnparserListener.LeaveContext(this, internetMessageFormatWriter);
        }
    }
}
