/*
 * One vCard content line as a node of the tree that VCardUnparser walks. Children yields group,
 * name, parameters and value in that order, and the unparser visits them depth first, skipping
 * null entries. EnterContext and LeaveContext pass this node back to the listener, so the
 * listener's ContentLineContext overload is the one that runs.
 */
using System.Collections.Generic;
using App.Core.BackupAndRestore.InternetMessageFormatWriter;

namespace App.Core.BackupAndRestore.VCard.Unparser.Contexts
{
    public class ContentLineContext : IVCardContext
    {
        public ContentLineContext(GroupContext group, NameContext name, ParametersContext parameters,
            ValueContext value)
        {
            Group = group;
            Name = name;
            Parameters = parameters;
            Value = value;
        }

        public GroupContext Group { get; }
        public NameContext Name { get; }
        public ParametersContext Parameters { get; }
        public ValueContext Value { get; }

        public IEnumerable<IVCardContext> Children
        {
            // This order is the order in which the parts reach the output; a new array is built on
            // every read.
            get { return new IVCardContext[] {Group, Name, Parameters, Value}; }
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
