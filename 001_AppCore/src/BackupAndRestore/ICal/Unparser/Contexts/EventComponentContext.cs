/*
 * Node for one event. It collects the event's property nodes in the order they are added and
 * exposes them as its children, so the unparser visits them between the event's enter and leave
 * calls.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class EventComponentContext : ComponentContext
    {
        private readonly IList<EventPropertyContext> _properties = new List<EventPropertyContext>();
        public IEnumerable<EventPropertyContext> Properties => _properties;

        public void AddProperty(EventPropertyContext property)
        {
            _properties.Add(property);
        }

        /// <summary>
        /// The order of Children equals the order of AddProperty calls, which decides the order of
        /// the lines inside the event.
        /// </summary>
        public override IEnumerable<IICalContext> Children => Enumerable.Empty<IICalContext>().Concat(Properties);

        public override void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.EnterContext(this, writer);
        }

        public override void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.LeaveContext(this, writer);
        }
    }
}
