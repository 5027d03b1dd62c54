/*
 * Turns one contact or a sequence of contacts into vCard text in two steps: the parse-tree factory
 * builds a context tree from the model, then the unparser gets that tree together with the shared
 * listener and its result is returned as is.
 */
using App.Core.BackupAndRestore.VCard.Model;
using App.Core.BackupAndRestore.VCard.Unparser;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.VCard.Generator
{
    public class VCardGenerator : IVCardGenerator
    {
        private readonly IVCardUnparser _vCardUnparser;
        private readonly IVCardUnparserListener _vCardUnparserListener;
        private readonly IVCardParseTreeFactory _vCardParseTreeFactory;

        public VCardGenerator(IVCardUnparser vCardUnparser,
            IVCardUnparserListener vCardUnparserListener,
            IVCardParseTreeFactory vCardParseTreeFactory)
        {
            _vCardUnparser = vCardUnparser;
            _vCardUnparserListener = vCardUnparserListener;
            _vCardParseTreeFactory = vCardParseTreeFactory;
        }

        public string Generate(IVCardContact vCardContact)
        {
            return _vCardUnparser.Unparse(_vCardParseTreeFactory.CreateVCardParseTree(vCardContact), _vCardUnparserListener);
        }

        /// <summary>
        /// The whole sequence goes to the factory at once, so a single tree and a single call to
        /// the unparser produce the text for every contact.
        /// </summary>
        public string Generate(IEnumerable<IVCardContact> vCardContacts)
        {
            return _vCardUnparser.Unparse(_vCardParseTreeFactory.CreateVCardParseTree(vCardContacts), _vCardUnparserListener);
        }
    }
}
