using System;
using System.Collections.Generic;

namespace NorvaVia.ContextMenu
{
    /// <summary>
    /// One entry of the archive context menu: its Text, the command line it runs (empty for a
    /// submenu) and its sub-entries.
    /// </summary>
    public class CustomMenuStructure
    {
        public string Text { get; set; }
        public string Command { get; set; }
        public List<CustomMenuStructure> Items { get; set; }

        public CustomMenuStructure()
        {
            Items = new List<CustomMenuStructure>();
        }

        public CustomMenuStructure(string text, string command, params CustomMenuStructure[] items)
        {
            Text = text;
            Command = command;
            Items = new List<CustomMenuStructure>(items);
        }
    }
}
