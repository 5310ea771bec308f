using System.Windows;
using NorvaVia.IO.COFE;
using NorvaVia.Properties;
using NorvaVia.Translation;
using NorvaVia.IO.COFE.UserControls.ViewModel;
using NorvaVia.IO.COFE.UserControls;

namespace Explorer
{
    public partial class MainWindow
    {
   
    }
}
