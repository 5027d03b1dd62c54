/*
 * Common base of root and item entries: an id plus a child list, created empty in the constructor.
 */
using System.Collections.Generic;

namespace WpdNet.Lib.Model
{
    public abstract class BaseWpdEntry
    {
        public string Id { get; protected set; }
        public List<WpdEntry> Children { get; }

        protected BaseWpdEntry(string id)
        {
            Id = id;
            Children = new List<WpdEntry>();
        }
    }
}
