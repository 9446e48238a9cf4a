/*
 * Fixed-size, centred window showing the standard and alternative level-up symbol images side by
 * side.
 */
using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formLevelUp : Form
    {
        public formLevelUp()
        {
            InitializeComponent();
        }
    }
}
