using System.Windows.Forms;

namespace NewConcept
{
    public partial class audio : Form
    {
        //回调声明
        public delegate void ClosingHandler();

        //创建事件
        public ClosingHandler myHandler;

        /// <summary>
        /// Adds no controls. myHandler stays null until a caller assigns it.
        /// </summary>
        public audio()
        {
        }
    }
}
