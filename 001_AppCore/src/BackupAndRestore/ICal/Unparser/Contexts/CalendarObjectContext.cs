/*
 * Root node of the unparse tree. It holds calendar properties and event components in insertion
 * order, and passes itself to the listener's calendar overloads.
 */
using App.Core.BackupAndRestore.InternetMessageFormatWriter;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.BackupAndRestore.ICal.Unparser.Contexts
{
    public class CalendarObjectContext : IICalContext
    {
        private readonly IList<CalendarPropertyContext> _properties = new List<CalendarPropertyContext>();

        public IEnumerable<CalendarPropertyContext> Properties => _properties;

        public void AddProperty(CalendarPropertyContext property)
        {
            _properties.Add(property);
        }

        private readonly IList<ComponentContext> _components = new List<ComponentContext>();

        public IEnumerable<ComponentContext> Components => _components;

        public void AddComponent(ComponentContext component)
        {
            _components.Add(component);
        }

        /// <summary>
        /// Properties always come before components, whatever order they were added in, so version
        /// and time zone output precedes every event. The sequence is rebuilt on each read, so it
        /// reflects later additions.
        /// </summary>
        public IEnumerable<IICalContext> Children => Enumerable.Empty<IICalContext>().Concat(Properties).Concat(Components);

        /// <summary>
        /// Passes this with its static type, so the listener's CalendarObjectContext overload is
        /// the one chosen.
        /// </summary>
        public void EnterContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.EnterContext(this, writer);
        }

        public void LeaveContext(IICalUnparserListener listener, IInternetMessageFormatWriter writer)
        {
            listener.LeaveContext(this, writer);
        }
    }
}
