/*
 * Holds the icon, caption, hint and action of a command that acts on an IWork instead of on
 * selected items. Every value is fixed at construction.
 */
using System;
using System.Drawing;
using System.IO.Tools;

namespace NorvaVia.IO.COFE
{
    public class CustomCommandWork
    {
        public Bitmap Icon { get; private set; }
        public string Caption { get; private set; }
        public string Hint { get; private set; }
        public Action<IWork> ExecuteAction { get; private set; }

        public CustomCommandWork(Bitmap icon, string caption, string hint, Action<IWork> executeAction)
        {
            Icon = icon; Caption = caption;
            Hint = hint; ExecuteAction = executeAction;
        }
    }
}
