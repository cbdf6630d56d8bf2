using System.Windows.Forms;

namespace NewConcept
{
    public partial class word : Form
    {
        public word()
        {
        }
    }
}
