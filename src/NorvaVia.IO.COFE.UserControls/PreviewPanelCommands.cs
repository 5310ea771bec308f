/*
 * Builds the routed commands a PreviewPanel uses for paging, scrolling and automatic play, and
 * binds several of them to keys and extra mouse buttons on that panel. The constructor first
 * assigns the command properties through SetupCommands. It then passes the base SetupCommands
 * three callbacks that read the panel's current selection, folder and pointer. Only after that
 * does it register the commands on the panel. Each command's enablement and action are closures
 * over the panel, so they read its state when invoked, not when built.
 */
using Cinch;
using NorvaVia.IO.COFE.UserControls.Model;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.UserControls;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;

namespace NorvaVia.IO.COFE.UserControls 
{
    public class PreviewPanelCommands : SharedCommands
    {
        public void SetupCommands(PreviewPanel ppanel, PreviewPanelViewModel rootModel) {
            NavigateBackCommand = new SimpleRoutedCommand(NavigationCommands.PreviousPage)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanNavigateBack(); },
                ExecuteDelegate = delegate(object x) { ppanel.NavigateBack(); }
            };

            NavigateNextCommand = new SimpleRoutedCommand(NavigationCommands.NextPage)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanNavigateNext(); },
                ExecuteDelegate = delegate(object x) { ppanel.NavigateNext(); }
            };

            NavigateFirstCommand = new SimpleRoutedCommand(NavigationCommands.FirstPage)
            {
                ExecuteDelegate = delegate(object x) { ppanel.NavigateFirst(); }
            };

            NavigateLastCommand = new SimpleRoutedCommand(NavigationCommands.LastPage)
            {
                ExecuteDelegate = delegate(object x) { ppanel.NavigateLast(); }
            };

            ScrollLeftCommand = new SimpleRoutedCommand(ComponentCommands.MoveToPageUp)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanScrollLeft(); },
                ExecuteDelegate = delegate(object x) { ppanel.ScrollLeft();  }
            };

            ScrollRightCommand = new SimpleRoutedCommand(ComponentCommands.MoveToPageDown)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanScrollRight(); },
                ExecuteDelegate = delegate(object x) { ppanel.ScrollRight(); }
            };


            // Jumping to the first position reuses the left-scroll check, so it is enabled only
            // when scrolling left is possible; ScrollLast mirrors this with the right-scroll
            // check.
            ScrollFirstCommand = new SimpleRoutedCommand(ComponentCommands.MoveToHome)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanScrollLeft(); },
                ExecuteDelegate = delegate(object x) { ppanel.ScrollFirst(); }
            };

            ScrollLastCommand = new SimpleRoutedCommand(ComponentCommands.MoveToEnd)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanScrollRight(); },
                ExecuteDelegate = delegate(object x) { ppanel.ScrollLast(); }
            };

            // Toggles between playing and stopped. It stays enabled while playing even when there
            // is no next page, so a running autoplay can always be switched off. Example: on the
            // last page with AutoPlay true, CanExecute gives false || true = true, and Execute
            // sets AutoPlay to false.
            AutoNavigateCommand = new SimpleRoutedCommand()
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanNavigateNext() || ppanel.AutoPlay; },
                ExecuteDelegate = delegate(object x) { ppanel.AutoPlay = !ppanel.AutoPlay; }
            };

            // Start and Stop split the toggle. Start needs a next page and autoplay off, and Stop
            // needs autoplay on, so at most one of them is enabled at a time.
            StartNavigateCommand = new SimpleRoutedCommand(MediaCommands.Play)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.CanNavigateNext() && !ppanel.AutoPlay; },
                ExecuteDelegate = delegate(object x) { ppanel.AutoPlay = true; }
            };

            StopNavigateCommand = new SimpleRoutedCommand(MediaCommands.Stop)
            {
                CanExecuteDelegate = delegate(object x) { return ppanel.AutoPlay; },
                ExecuteDelegate = delegate(object x) { ppanel.AutoPlay = false; }
            };
        }

        public PreviewPanelCommands(PreviewPanel ppanel, PreviewPanelViewModel rootModel)
            : base()
        {
            // This must run first, because the Register calls below read the command properties it
            // assigns.
            SetupCommands(ppanel, rootModel);
            // The selection callback casts the panel's SelectedValue to ExAViewModel and wraps its
            // embedded model in a one-element array. A selected value of another type makes the
            // cast throw, and a null one throws on the member access. The second callback builds a
            // DirectoryModel from the parent of that same embedded entry.
            SetupCommands(delegate() { return new ExAModel[] { ((COFE.UserControls.ViewModel.ExAViewModel)ppanel.SelectedValue).EmbeddedModel }; },
                            delegate() { return new DirectoryModel( ((COFE.UserControls.ViewModel.ExAViewModel)ppanel.SelectedValue).EmbeddedModel.EmbeddedEntry.Parent); },
                            delegate() { 
                                // PointToScreen throws InvalidOperationException when the panel is
                                // not connected to a presentation source, for example before it is
                                // shown; the catch then reports (0, 0) instead of failing.
                                try
                                {
                                    System.Windows.Point mousePoint = ppanel.PointToScreen(System.Windows.Input.Mouse.GetPosition(ppanel));
                                    // The casts truncate toward zero, so a screen point of (120.7,
                                    // 45.2) becomes (120, 45).
                                    return new System.Drawing.Point((int)mousePoint.X, (int)mousePoint.Y); 
                                }
                                catch (Exception) { return new System.Drawing.Point(0, 0); }
                                
                            }
            
            );
            // Space toggles autoplay. The Left and Right arrows and the mouse back and forward
            // buttons map to the back and next commands, with each command registered once per
            // gesture.
            SimpleRoutedCommand.Register(ppanel, AutoNavigateCommand, new KeyGesture(Key.Space));
            SimpleRoutedCommand.Register(ppanel, StartNavigateCommand);
            SimpleRoutedCommand.Register(ppanel, StopNavigateCommand);
            SimpleRoutedCommand.Register(ppanel, NavigateBackCommand, new KeyGesture(Key.Left));
            SimpleRoutedCommand.Register(ppanel, NavigateNextCommand, new KeyGesture(Key.Right));
            SimpleRoutedCommand.Register(ppanel, NavigateBackCommand, new ExtraMouseGesture(ExtraMouseAction.BackwardClick));
            SimpleRoutedCommand.Register(ppanel, NavigateNextCommand, new ExtraMouseGesture(ExtraMouseAction.ForwardClick));

            SimpleRoutedCommand.Register(ppanel, NavigateFirstCommand);
            SimpleRoutedCommand.Register(ppanel, NavigateLastCommand);
            SimpleRoutedCommand.Register(ppanel, ScrollLeftCommand);
            SimpleRoutedCommand.Register(ppanel, ScrollRightCommand);
            SimpleRoutedCommand.Register(ppanel, ScrollFirstCommand);
            SimpleRoutedCommand.Register(ppanel, ScrollLastCommand);

        }

        public SimpleRoutedCommand ScrollLeftCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand ScrollRightCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand ScrollFirstCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand ScrollLastCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand NavigateBackCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand NavigateNextCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand NavigateFirstCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand NavigateLastCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand AutoNavigateCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand StartNavigateCommand
        {
            get;
            set;
        }

        public SimpleRoutedCommand StopNavigateCommand
        {
            get;
            set;
        }

        public override SimpleRoutedCommand RefreshCommand
        {
            get;
            set;
        }

        public override SimpleRoutedCommand RenameCommand
        {
            get;
            set;
        }
    }
}
