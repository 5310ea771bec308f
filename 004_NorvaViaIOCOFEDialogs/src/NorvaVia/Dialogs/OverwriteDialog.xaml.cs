using System.Windows;

namespace NorvaVia.Dialogs
{
    /// <summary>
    /// Asks whether an existing entry is replaced. Overwrite and Skip close with true (Overwrite set
    /// or not), Cancel closes with false; ApplyAll follows the check box.
    /// </summary>
    public partial class OverwriteDialog : Window
    {
        public OverwriteDialog()
        {
            InitializeComponent();
            DataContext = this;
            Loaded += (o, e) =>
            {
                tbHeader.Text = IsFolder ? "This folder already exists." : "This file already exists.";
                if (IsFolder)
                    foreach (UIElement element in new UIElement[] { tbDestinationSize, tbDestinationCRC, tbSourceSize, tbSourceCRC })
                        element.Visibility = Visibility.Collapsed;
            };
        }

        public OverwriteInfo SourceFile { get; set; }
        public OverwriteInfo DestinationFile { get; set; }
        public bool IsFolder { get; set; }
        public bool Overwrite { get; set; }
        public bool ApplyAll { get; set; }

        void Overwrite_Click(object sender, RoutedEventArgs e)
        {
            Overwrite = true;
            DialogResult = true;
        }

        void Skip_Click(object sender, RoutedEventArgs e)
        {
            Overwrite = false;
            DialogResult = true;
        }
    }
}
