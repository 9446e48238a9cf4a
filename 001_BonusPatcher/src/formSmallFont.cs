using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formSmallFont : Form
    {
        /// <summary>
        /// Static preview comparing the standard and the alternative small font.
        /// </summary>
        public formSmallFont()
        {
            InitializeComponent();
        }
    }
}
