/*
 * Creates the context objects that the unparser listeners receive, with one method per context
 * type. Most methods pass their arguments straight to a constructor. The two list methods split
 * their input into a head context for the first element and a tail context for each remaining
 * element, which lets listeners treat the first element differently.
 */
using System.Collections.Generic;
using System.Linq;
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;

namespace App.Core.BackupAndRestore.VCard.Unparser;

public class VCardContextFactory : IVCardContextFactory
{
    public VCardEntityContext CreateVCardEntityContext(IEnumerable<VCardContext> vCardContexts)
    {
        return new VCardEntityContext(vCardContexts);
    }

    public VCardContext CreateVCardContext(IEnumerable<ContentLineContext> contentLineContexts)
    {
        return new VCardContext(contentLineContexts);
    }

    public ContentLineContext CreateContentLineContext(GroupContext groupContext, NameContext nameContext,
        ParametersContext parametersContext, ValueContext valueContext)
    {
        return new ContentLineContext(groupContext, nameContext, parametersContext, valueContext);
    }

    public GroupContext CreateGroupContext(string group)
    {
        return new GroupContext(group);
    }

    public NameContext CreateNameContext(string name)
    {
        return new NameContext(name);
    }

    /// <summary>
    /// The value can be any IVCardContext, such as a text or list value context.
    /// </summary>
    public ParameterContext CreateParameterContext(string name, IVCardContext value)
    {
        return new ParameterContext(name, value);
    }

    public ParametersContext CreateParametersContext(IEnumerable<ParameterContext> parameterContexts)
    {
        return new ParametersContext(parameterContexts);
    }

    public TextValueContext CreateTextValueContext(string text)
    {
        return new TextValueContext(text);
    }

    public ListValueContext CreateListValueContext(IEnumerable<ListComponentContext> listComponents)
    {
        // The input is materialized once so that it is not enumerated a second time for both the
        // first element and the rest.
        var listComponentsArray = listComponents.ToList();
        // With empty input, FirstOrDefault gives null, so the head wraps null and the tail list is
        // empty. For three components a, b and c, the head wraps a and the tails wrap b and c.
        var firstListComponent = new ListHeadValueContext(listComponentsArray.FirstOrDefault());
        var listValues = listComponentsArray.Skip(1).Select(x => new ListTailValueContext(x)).ToList();
        return new ListValueContext(firstListComponent, listValues);
    }

    public ListComponentContext CreateListComponentContext(IEnumerable<string> listComponents)
    {
        var listComponentsArray = listComponents.ToList();
        // Same head/tail split for strings: for input x, y the head holds x and there is one tail
        // holding y.
        var firstListComponent = new ListComponentHeadContext(listComponentsArray.FirstOrDefault());
        var listComponentTails = listComponentsArray.Skip(1).Select(x => new ListComponentTailContext(x)).ToList();
        return new ListComponentContext(firstListComponent, listComponentTails);
    }
}
