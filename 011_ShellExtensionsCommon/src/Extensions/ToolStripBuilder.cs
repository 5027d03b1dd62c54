/*
 * Builds one menu item with a drop-down of clickable entries and separators. Initialize sets the
 * parent item, and the AddToMenu overloads append entries whose clicks run a given action. Build
 * hands back that parent item for placement in a context menu strip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ShellExtensions.Common.Extensions
{
    public class ToolStripBuilder
    {
        /// <summary>
        /// Starts as an empty item, so AddToMenu works even without Initialize. Initialize replaces
        /// it and drops anything added before.
        /// </summary>
        private ToolStripMenuItem _menuItem = new ToolStripMenuItem();

        public void Initialize(string text,Image image)
        {
            
            _menuItem =new ToolStripMenuItem()
            {
                Name = text,
                Text = text,
                Image = image
            };
        }

        public ToolStripMenuItem Build()
        {
            // Returns the live item, not a copy, so later additions still show up in it.
            return _menuItem;
        }
        public ToolStripBuilder AddToMenu(string text, string path, Action<string> action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Name = text,
                Text = text
            };
            // The path given here is captured, so each click passes exactly that path to the
            // action.
            menuEntry.Click += (sender, args) => action.Invoke(path);
            _menuItem.DropDownItems.Add(menuEntry);
            return this;
        }

        public ToolStripBuilder AddToMenu(string text,Image icon, string path, Action<string> action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Image = icon,
                Name = text,
                Text = text
            };
            menuEntry.Click += (sender, args) => action.Invoke(path);
            _menuItem.DropDownItems.Add(menuEntry);
            return this;
        }

        public ToolStripBuilder AddToMenu(string text, Action action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Name = text,
                Text = text
            };
            menuEntry.Click += (sender, args) => action.Invoke();
            _menuItem.DropDownItems.Add(menuEntry);
            return this;
        }

        /// <summary>
        /// Returns void, so it can only end an AddToMenu chain.
        /// </summary>
        public void AddSeparator()
        {
            var toolStripSeparator = new ToolStripSeparator();
            _menuItem.DropDownItems.Add(toolStripSeparator);
        }
    }
}
