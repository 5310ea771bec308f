/*
 * Toolbar control over a ToolbarViewModel. On each Update it first raises PollCustomToolbarItem,
 * which bubbles up from the toolbar so ancestors can add their own items or turn off the custom
 * commands. It then hands the current folder, the selection, the poll results and
 * Explorer.GetIsBookmarkedFunc to the view model. Progress from the view model's commands is
 * raised as routed events on the toolbar.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    public delegate void PollCustomToolbarItemRoutedEventHandler(object sender, PollCustomToolbarItemRoutedEventArgs e);

    /// <summary>
    /// Raised by the toolbar before it lists its items: handlers add items of their own and may
    /// turn off the custom commands of CustomCommandProviderLibrary.
    /// </summary>
    public class PollCustomToolbarItemRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Custom commands stay on and the item list stays empty until a handler changes them.
        /// </summary>
        public PollCustomToolbarItemRoutedEventArgs(ToolbarViewModel rootModel)
            : base(Toolbar.PollCustomToolbarItemEvent)
        {
            RootModel = rootModel;
            PollCustomCommands = true;
            CustomToolbarItems = new List<CommandItemViewModel>();
        }

        public ToolbarViewModel RootModel { get; private set; }
        public bool PollCustomCommands { get; set; }
        public List<CommandItemViewModel> CustomToolbarItems { get; private set; }

        /// <summary>
        /// Calls the handler with its typed signature instead of a late-bound invoke.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((PollCustomToolbarItemRoutedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// The commands for the selection and the bookmark toggle (ExplorerCommands.ToggleBookmark on
    /// the current directory).
    /// </summary>
    public class Toolbar : Control
    {
        public static readonly RoutedEvent PollCustomToolbarItemEvent = EventManager.RegisterRoutedEvent("PollCustomToolbarItem",
            RoutingStrategy.Bubble, typeof(PollCustomToolbarItemRoutedEventHandler), typeof(Toolbar));

        static Toolbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Toolbar), new FrameworkPropertyMetadata(typeof(Toolbar)));
        }

        public Toolbar()
        {
            // Progress reported by the view model is raised as routed events from this toolbar.
            this.DataContext = RootModel = new ToolbarViewModel() { ProgressEventHandler = RoutedProgressEventArgs.RaiseOn(this) };
        }

        public ToolbarViewModel RootModel { get; private set; }

        public void Update(IDirectoryInfoExA currentDirectory, IList<IFileSystemInfoExA> selection)
        {
            PollCustomToolbarItemRoutedEventArgs args = new PollCustomToolbarItemRoutedEventArgs(RootModel);
            // Handlers run synchronously inside RaiseEvent, so their changes to args are in place
            // for the view model update.
            RaiseEvent(args);
            RootModel.Update(currentDirectory, selection, args.PollCustomCommands, args.CustomToolbarItems, Explorer.GetIsBookmarkedFunc);
        }
    }
}
