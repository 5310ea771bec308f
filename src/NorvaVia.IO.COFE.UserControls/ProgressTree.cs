/*
 * A tree view that collects progress reports into its own ProgressTreeViewModel, which it also
 * uses as its DataContext. Reports arrive through ProgressEventHandler, a ready-made delegate to
 * OnProgress that outside code can attach to a progress routed event. Each report is passed to the
 * view model, which groups it.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVia.IO.COFE.UserControls.ViewModel;

namespace NorvaVia.IO.COFE.UserControls
{
    public class ProgressTree : TreeView
    {
        public static readonly DependencyProperty RootModelProperty = DependencyProperty.Register("RootModel",
                                                                                           typeof(ProgressTreeViewModel),
                                                                                           typeof(ProgressTree));

        public ProgressRoutedEventHandler ProgressEventHandler;


        static ProgressTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressTree), new FrameworkPropertyMetadata(typeof(ProgressTree)));
        }

        public ProgressTree()
        {
            this.DataContext  = RootModel = new ProgressTreeViewModel();
            this.ProgressEventHandler = new ProgressRoutedEventHandler(OnProgress);
        }

        public void OnProgress(object sender, ProgressRoutedEventArgs e)
        {
            // This uses whichever RootModel is current, so replacing the property sends later
            // reports to the new model.
            this.RootModel.AddProgress(e);
        }

        public ProgressTreeViewModel RootModel
        {
            get { return (ProgressTreeViewModel)GetValue(RootModelProperty); }
            set { SetValue(RootModelProperty, value); }
        }
    }
}
