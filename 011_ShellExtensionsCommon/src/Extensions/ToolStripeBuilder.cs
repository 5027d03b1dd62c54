using System;
using System.Drawing;
using System.Windows.Forms;

namespace ShellExtensions.Common.Extensions
{
    /// <summary>
    /// Fluent builder for a single submenu. Call Initialize before adding items, because it
    /// replaces the current root and drops anything added earlier.
    /// </summary>
    public class ToolStripeBuilder
    {
        private ToolStripMenuItem _menuStripe = new ToolStripMenuItem();

        public void Initialize(string text,Image image)
        {
            
            _menuStripe =new ToolStripMenuItem()
            {
                Name = text,
                Text = text,
                Image = image
            };
        }

        public ToolStripMenuItem Build()
        {
            return _menuStripe;
        }
        /// <summary>
        /// The path is captured now and passed to the action on click.
        /// </summary>
        public ToolStripeBuilder AddToMenu(string text, string path, Action<string> action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Name = text,
                Text = text
            };
            menuEntry.Click += (sender, args) => action.Invoke(path);
            _menuStripe.DropDownItems.Add(menuEntry);
            return this;
        }

        public ToolStripeBuilder AddToMenu(string text,Image icon, string path, Action<string> action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Image = icon,
                Name = text,
                Text = text
            };
            menuEntry.Click += (sender, args) => action.Invoke(path);
            _menuStripe.DropDownItems.Add(menuEntry);
            return this;
        }

        public ToolStripeBuilder AddToMenu(string text, Action action)
        {
            var menuEntry = new ToolStripMenuItem()
            {
                Name = text,
                Text = text
            };
            menuEntry.Click += (sender, args) => action.Invoke();
            _menuStripe.DropDownItems.Add(menuEntry);
            return this;
        }

        /// <summary>
        /// Returns void, so it must end a fluent chain.
        /// </summary>
        public void AddSeparator()
        {
            var toolStripSeparator = new ToolStripSeparator();
            _menuStripe.DropDownItems.Add(toolStripSeparator);
        }
    }
}
