using System.Windows.Forms;

namespace NewConcept
{
    public partial class warn : Form
    {
        public warn()
        {
        }
    }
}
