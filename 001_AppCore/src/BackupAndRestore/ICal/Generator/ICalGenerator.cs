/*
 * Turns a calendar model into iCalendar text in two steps. First the tree factory converts the
 * model into a tree of context nodes. Then the unparser walks that tree and lets the injected
 * listener write each node. All three collaborators arrive through the constructor and are held in
 * read-only fields.
 */
using App.Core.BackupAndRestore.ICal.Model;
using App.Core.BackupAndRestore.ICal.Unparser;

namespace App.Core.BackupAndRestore.ICal.Generator
{
    public class ICalGenerator : IICalGenerator
    {
        private readonly IICalUnparser _iCalUnparser;
        private readonly IICalUnparserListener _iCalUnparserListener;
        private readonly IICalParseTreeFactory _iCalParseTreeFactory;

        public ICalGenerator(IICalUnparser iCalUnparser,
            IICalUnparserListener iCalUnparserListener,
            IICalParseTreeFactory iCalParseTreeFactory)
        {
            _iCalUnparser = iCalUnparser;
            _iCalUnparserListener = iCalUnparserListener;
            _iCalParseTreeFactory = iCalParseTreeFactory;
        }

        /// <summary>
        /// The tree must be built first because the unparser accepts only context nodes, not model
        /// objects.
        /// </summary>
        public string Generate(IICalCalendar iCalCalendar)
        {
            var iCalContext = _iCalParseTreeFactory.CreateICalParseTree(iCalCalendar);
            return _iCalUnparser.Unparse(iCalContext, _iCalUnparserListener);
        }
    }
}
