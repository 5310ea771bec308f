/*
 * Item container for PreviewPanel entries; the static constructor makes WPF use a default style
 * keyed to this type instead of its base's.
 */
using System.Windows;
using System.Windows.Controls;
using NorvaVia.UserControls;

namespace NorvaVia.IO.COFE.UserControls
{
    public class PreviewPanelItem : PreviewPanelBaseItem
    {
        static PreviewPanelItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PreviewPanelItem), new FrameworkPropertyMetadata(typeof(PreviewPanelItem)));
        }

        public PreviewPanelItem()            
        {
        }
    }
}
