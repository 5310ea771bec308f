/*
 * Wraps a menu structure tree so that WPF bindings can show and edit it. Each wrapper writes Text
 * and Command straight through to its embedded structure and raises PropertyChanged. Child
 * wrappers are created fresh on every read of ChildItems, each pointing back to its parent. Adding
 * or removing children changes the underlying Items list and then signals ChildItems so that
 * bindings rebuild the wrappers. Load and Save convert between a file and exactly two root
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Tools;
using System.Linq;
using NorvaVia.ContextMenu;

namespace CMEditor
{
    public class ContextMenuStructureViewModel : INotifyPropertyChanged
    {
        public CustomMenuStructure EmbeddedStructure { get; private set; }
        public ContextMenuStructureViewModel Parent { get; private set; }

        public string Text {
            get {
                return EmbeddedStructure.Text;
            }
            set {
                EmbeddedStructure.Text = value;
                notify("Text");
            }
        }

        public string Command {
            get {
                return EmbeddedStructure.Command;
            }
            set {
                EmbeddedStructure.Command = value;
                notify("Command");
            }
        }

        /// <summary>
        /// A new set of wrappers is produced on each enumeration, so wrapper identity is not stable
        /// across reads; only EmbeddedStructure is.
        /// </summary>
        public IEnumerable<ContextMenuStructureViewModel> ChildItems {
            get { return getChildItems(); }
        }

        #region Methods
        public ContextMenuStructureViewModel(CustomMenuStructure cmstruct) {
            EmbeddedStructure = cmstruct;
            Parent = null;
        }
        public ContextMenuStructureViewModel(ContextMenuStructureViewModel parent, CustomMenuStructure cmstruct) {
            EmbeddedStructure = cmstruct;
            Parent = parent;
        }
        
        /// <summary>
        /// Root wrappers have no Parent, so Remove does nothing for them. Other wrappers ask their
        /// parent to drop this entry from its Items.
        /// </summary>
        public void Remove(){
            if (Parent != null)
                Parent.RemoveChild(this);
        }
        public void RemoveChild(CustomMenuStructure childItem) {
            if (EmbeddedStructure.Items.Contains(childItem))
                EmbeddedStructure.Items.Remove(childItem);
            // ChildItems is signalled even when the child was not present.
            notify("ChildItems");
        }
        public void RemoveChild(ContextMenuStructureViewModel childItem)
        {
            RemoveChild( childItem.EmbeddedStructure);
        }
        public void AddChild(CustomMenuStructure childItem) {
            EmbeddedStructure.Items.Add(childItem);
            notify("ChildItems");
        }
        private IEnumerable<ContextMenuStructureViewModel> getChildItems() {
            
            foreach (CustomMenuStructure child in EmbeddedStructure.Items)
                yield return new ContextMenuStructureViewModel(this, child);

        }
        /// <summary>
        /// The file must yield at least two roots, or indexing throws. Only the first two are
        /// wrapped, and the settings dictionary returned alongside them is discarded.
        /// </summary>
        public static ContextMenuStructureViewModel[] Load(string fileName)
        {
            Dictionary<uint, CustomMenuStructure> settings;
            CustomMenuStructure[] roots = CustomMenuStructureTools.Load(fileName, out settings);
            return new ContextMenuStructureViewModel[]{
                    new ContextMenuStructureViewModel(roots[0]),
                    new ContextMenuStructureViewModel(roots[1]) };

        }

        /// <summary>
        /// Expects the two-element array built by Load; only indexes 0 and 1 are written.
        /// </summary>
        public static void Save(string fileName, ContextMenuStructureViewModel[] menuStructure)
        {
            CustomMenuStructureTools.Save(fileName, new CustomMenuStructure[]{
                    menuStructure[0].EmbeddedStructure,
                    menuStructure[1].EmbeddedStructure });

        }
        #endregion



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void notify(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
