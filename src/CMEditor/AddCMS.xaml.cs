/*
 * Dialog that lets the user pick one entry from the default unzip and zip menus. The constructor
 * fills the combo box with a flattened list of every entry below those two roots and preselects
 * the first. A routed click handler turns the default or cancel button into the dialog result,
 * after which callers read SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO.Tools;
using NorvaVia.ContextMenu;

namespace CMEditor
{
    /// <summary>
    /// Interaction logic for AddCMS.xaml
    /// </summary>
    public partial class AddCMS : Window
    {
        /// <summary>
        /// Walks each root depth-first, adding every entry before its own children. The roots
        /// themselves are left out, so a root with children A (holding A1) and B gives [A, A1, B].
        /// </summary>
        private List<CustomMenuStructure> getFlatContextMenuStructureList() {
            // The delegate is declared as null first so that the lambda can call itself through
            // the variable.
            Func<CustomMenuStructure, List<CustomMenuStructure>> getSub = null;
            getSub = (cms) => {
                List<CustomMenuStructure> tmplist = new List<CustomMenuStructure>();
                foreach (CustomMenuStructure item in cms.Items)
                {
                    tmplist.Add(item);
                    tmplist.AddRange(getSub(item));
                }
                return tmplist;
            };

            List<CustomMenuStructure> list = new List<CustomMenuStructure>();
            list.AddRange(getSub(CustomMenuStructureTools.DefaultUnzipMenu()));
            list.AddRange(getSub(CustomMenuStructureTools.DefaultZipMenu()));
            return list;
        }

        public CustomMenuStructure SelectedItem {
            // Null when nothing is selected or the selection is not a CustomMenuStructure.
            get { return combo.SelectedValue as CustomMenuStructure; }
        }
        public AddCMS()
        {
            InitializeComponent();
            this.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent,
            new RoutedEventHandler((sender, e) =>
            {
                System.Windows.Controls.Button button = e.OriginalSource as System.Windows.Controls.Button;
                // Catches clicks bubbling from any button in the window. Only buttons marked
                // IsDefault or IsCancel set DialogResult; other buttons are ignored.
                if (button != null) if (button.IsDefault) DialogResult = true; else if (button.IsCancel) DialogResult = false;
            }));
            combo.ItemsSource = getFlatContextMenuStructureList();
            combo.SelectedIndex = 0;
        }
    }
}
