/*
 * Visitor side of unparsing: each parse-tree node type has an EnterContext and a LeaveContext
 * overload, and every call gets an IInternetMessageFormatWriter, so a listener can write a node's
 * opening text when entered and its closing text when left. Overloads are chosen by the argument's
 * static type; IVCardContext.EnterContext and LeaveContext receive this listener, which lets a
 * node pass itself to the overload for its own type.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public interface IVCardUnparserListener
    {
        /// <summary>
        /// Top node, built by the factory from several vCard nodes, for output covering many
        /// contacts.
        /// </summary>
        void EnterContext(VCardEntityContext vCardEntityContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(VCardEntityContext vCardEntityContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// One vCard, built from its content lines.
        /// </summary>
        void EnterContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// One content line; its group, name, parameters and value arrive as separate nodes with
        /// their own pairs.
        /// </summary>
        void EnterContext(ContentLineContext contentLineContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ContentLineContext contentLineContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(GroupContext groupContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(GroupContext groupContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(NameContext nameContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(NameContext nameContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// ParametersContext wraps the ParameterContext nodes, so both levels get their own calls.
        /// </summary>
        void EnterContext(ParametersContext parametersContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ParametersContext parametersContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(ParameterContext parameterContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ParameterContext parameterContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// General value pair; text and list values have their own overloads below, so a node typed
        /// only as ValueContext reaches this pair instead of theirs.
        /// </summary>
        void EnterContext(ValueContext valueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ValueContext valueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(TextValueContext textValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(TextValueContext textValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(ListValueContext listValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListValueContext listValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// A list value's head and tail nodes get pairs separate from ListValueContext's.
        /// </summary>
        void EnterContext(ListHeadValueContext listHeadValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListHeadValueContext listHeadValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(ListTailValueContext listTailValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListTailValueContext listTailValueContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        /// <summary>
        /// A list component, built from plain strings, with head and tail pairs of its own like
        /// list values.
        /// </summary>
        void EnterContext(ListComponentContext listComponentContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListComponentContext listComponentContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(ListComponentHeadContext listHeadContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListComponentHeadContext listHeadContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void EnterContext(ListComponentTailContext listTailContext, IInternetMessageFormatWriter internetMessageFormatWriter);

        void LeaveContext(ListComponentTailContext listTailContext, IInternetMessageFormatWriter internetMessageFormatWriter);
    }
}
