/*
 * Provides a no-op implementation of every IVCardUnparserListener hook. Each hook is a paired
 * Enter/Leave method for one vCard context type and receives that context together with the
 * writer. A subclass overrides only the hooks it needs to write output for. The context types
 * mirror what VCardContextFactory builds: entities hold cards, cards hold content lines, lines
 * hold group, name, parameters and value, and values may be text or head/tail lists.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;

namespace App.Core.BackupAndRestore.VCard.Unparser;

/// <summary>
/// Every method is virtual and empty, so a subclass that overrides nothing writes nothing to the
/// writer.
/// </summary>
public class BaseVCardUnparserListener : IVCardUnparserListener
{
    /// <summary>
    /// The outermost level: a VCardEntityContext is built from a sequence of VCardContexts.
    /// </summary>
    public virtual void EnterContext(VCardEntityContext vCardEntityContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(VCardEntityContext vCardEntityContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A single card, built from its content lines.
    /// </summary>
    public virtual void EnterContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(VCardContext vCardContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A content line, composed of group, name, parameters and value contexts.
    /// </summary>
    public virtual void EnterContext(ContentLineContext contentLineContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ContentLineContext contentLineContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// The group context wraps a single string.
    /// </summary>
    public virtual void EnterContext(GroupContext groupContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(GroupContext groupContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// The name context wraps a single string.
    /// </summary>
    public virtual void EnterContext(NameContext nameContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(NameContext nameContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// Wraps the collection of ParameterContexts for one content line.
    /// </summary>
    public virtual void EnterContext(ParametersContext parametersContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ParametersContext parametersContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A single parameter, holding a name and any IVCardContext as its value.
    /// </summary>
    public virtual void EnterContext(ParameterContext parameterContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ParameterContext parameterContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A value context; text and list values have their own hook pairs below.
    /// </summary>
    public virtual void EnterContext(ValueContext valueContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ValueContext valueContext, IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A plain text value wrapping one string.
    /// </summary>
    public virtual void EnterContext(TextValueContext textValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(TextValueContext textValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A list value split into a head for the first component and a tail context for each remaining
    /// one.
    /// </summary>
    public virtual void EnterContext(ListValueContext listValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListValueContext listValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// The head and tail hooks let an override tell the first list element apart from later ones,
    /// for example to write a separator only before tails.
    /// </summary>
    public virtual void EnterContext(ListHeadValueContext listHeadValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListHeadValueContext listHeadValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// Called for each list element after the first.
    /// </summary>
    public virtual void EnterContext(ListTailValueContext listTailValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListTailValueContext listTailValueContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// A list component, itself split into a head string and tail strings.
    /// </summary>
    public virtual void EnterContext(ListComponentContext listComponentContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListComponentContext listComponentContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// Wraps the first string of a list component; it may be null when the component was built from
    /// an empty sequence.
    /// </summary>
    public virtual void EnterContext(ListComponentHeadContext listHeadContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListComponentHeadContext listHeadContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    /// <summary>
    /// Wraps each string after the first in a list component.
    /// </summary>
    public virtual void EnterContext(ListComponentTailContext listTailContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }

    public virtual void LeaveContext(ListComponentTailContext listTailContext,
        IInternetMessageFormatWriter internetMessageFormatWriter)
    {
    }
}
