/*
 * Hosts an items panel whose view model, command set and item containers are created in code. The
 * constructor makes one PreviewPanelViewModel and uses it as both RootModel and DataContext. It
 * then builds a PreviewPanelCommands that wires navigation input to this panel.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVia.UserControls;

namespace NorvaVia.IO.COFE.UserControls 
{
    public class PreviewPanel : PreviewPanelBase
    {
        /// <summary>
        /// Registered with a null default; the constructor assigns the real view model.
        /// </summary>
        public static readonly DependencyProperty RootModelProperty = DependencyProperty.Register("RootModel",
                                                                                   typeof(ViewModel.PreviewPanelViewModel),
                                                                                   typeof(PreviewPanel),
                                                                                   new FrameworkPropertyMetadata(null));



        public static readonly DependencyProperty CommandsProperty = DependencyProperty.Register("Commands",
                                                                                   typeof(PreviewPanelCommands),
                                                                                   typeof(PreviewPanel),
                                                                                   new FrameworkPropertyMetadata(null));

        public PreviewPanel()
        {
            // RootModel must be set before Commands is built, because the command set is handed
            // this same view model.
            this.DataContext = this.RootModel = new ViewModel.PreviewPanelViewModel();
            Commands = new PreviewPanelCommands(this, RootModel);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Child brushes are copied once, when the container is created, so changing
            // ChildBackground or ChildForeground later does not restyle items that already exist.
            return new PreviewPanelItem() { Background = this.ChildBackground, Foreground = this.ChildForeground };
        }


        public ViewModel.PreviewPanelViewModel RootModel
        {
            get { return (ViewModel.PreviewPanelViewModel)GetValue(RootModelProperty); }
            set { SetValue(RootModelProperty, value); }
        }

        public PreviewPanelCommands Commands
        {
            get { return (PreviewPanelCommands)GetValue(CommandsProperty); }
            set { SetValue(CommandsProperty, value); }
        }

    }
}
