using System;
using System.Windows.Forms;

namespace NewConcept
{
    public partial class vipinfo : Form
    {
        public vipinfo(string url, string name, string vip, string expiretime)
        {
            InitializeComponent();
            pictureBox1.Load(url);
            label1.Text = name;
            label2.Text = vip == "1" ? "VIP会员" : "普通用户";
            label3.Text = "到期时间：" + expiretime;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
