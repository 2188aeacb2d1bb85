/*
 * Code-behind for a user control whose content comes entirely from its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SilverCircus
{
    public partial class FleaJumper : UserControl
    {
        public FleaJumper()
        {
            InitializeComponent();
        }
    }
}
