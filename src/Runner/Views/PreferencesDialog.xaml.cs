/*
 * Code-behind for the preferences dialog view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Runner.Views
{
    public partial class PreferencesDialog : UserControl
    {
        public PreferencesDialog()
        {
            InitializeComponent();
        }
    }
}
