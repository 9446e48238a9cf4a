using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formYMenu : Form
    {
        /// <summary>
        /// Static preview comparing the standard and the alternative menu overview.
        /// </summary>
        public formYMenu()
        {
            InitializeComponent();
        }
    }
}
