using NewConcept.common;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace NewConcept
{
    /// <summary>
    /// 学习群聊天窗口
    /// </summary>
    public partial class ChatRoom : Form
    {
        /// <summary>
        /// The same group id is used both for listing and for posting, so both requests address one
        /// group.
        /// </summary>
        private const string groupid = "9971";

        public ChatRoom()
        {
            InitializeComponent();
        }

        private void ChatRoom_Load(object sender, EventArgs e)
        {
            showMessages();
        }

        private void showMessages()
        {
            // The list is rebuilt from scratch on every call, so messages show in the order the
            // server returns them in "data".
            JObject jo = HttpUtils.str_to_json(HttpUtils.Get("https://ai.langlab.example/nlp/groupmessages/?groupid=" + groupid, Encoding.UTF8));
            listBox1.Items.Clear();
            foreach (JToken msg in jo["data"])
            {
                listBox1.Items.Add(msg["name"] + "  " + msg["time"] + "：" + msg["content"]);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // uid and username are the static values left by the last successful login.userLogin.
            // Name and content are URL-encoded; uid and groupid are sent as they are.
            string url = "https://ai.langlab.example/nlp/sendmessage/?uid=" + login.uid + "&groupid=" + groupid
                + "&groupuname=" + HttpUtility.UrlEncode(login.username) + "&content=" + HttpUtility.UrlEncode(textBox1.Text);
            JObject jo = HttpUtils.str_to_json(HttpUtils.Get(url, Encoding.UTF8));
            // The input box is cleared and the list reloaded only on "success". On any other
            // result the typed text stays for another try.
            if (jo["result"].ToString() == "success")
            {
                textBox1.Text = "";
                showMessages();
            }
        }
    }
}
