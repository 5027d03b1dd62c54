/*
 * Builds each kind of vCard parse-tree node, from the entity holding several vCards down to the
 * group, name, parameters and value that CreateContentLineContext joins into one content line.
 */
using App.Core.BackupAndRestore.VCard.Unparser.Contexts;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Unparser
{
    public interface IVCardContextFactory
    {
        VCardEntityContext CreateVCardEntityContext(IEnumerable<VCardContext> vCardContexts);

        VCardContext CreateVCardContext(IEnumerable<ContentLineContext> contentLineContexts);

        ContentLineContext CreateContentLineContext(GroupContext groupContext, NameContext nameContext, ParametersContext parametersContext, ValueContext valueContext);

        GroupContext CreateGroupContext(string group);

        NameContext CreateNameContext(string name);

        /// <summary>
        /// The value is any IVCardContext, so a parameter can carry a text node or a list node.
        /// </summary>
        ParameterContext CreateParameterContext(string name, IVCardContext value);

        ParametersContext CreateParametersContext(IEnumerable<ParameterContext> parameterContexts);

        TextValueContext CreateTextValueContext(string text);

        ListValueContext CreateListValueContext(IEnumerable<ListComponentContext> listComponents);

        /// <summary>
        /// Plain strings in; list values are made of these components.
        /// </summary>
        ListComponentContext CreateListComponentContext(IEnumerable<string> listComponents);
    }
}
