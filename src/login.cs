using NewConcept.common;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace NewConcept
{
    public partial class login : Form
    {
        //登录状态：""未登录，"success"已登录，"failed"登录失败或已退出
        public static string status = "";
        /// <summary>
        /// uid and username are static, so other forms such as ChatRoom can read the last
        /// successful login without holding this instance.
        /// </summary>
        public static string uid = "";
        public static string username = "";
        //"1"为VIP会员，未登录或普通用户为"0"
        public static string vipstatus = "0";

        //头像\用户名\VIP\积分\邮箱\性别\uid\到期时间
        public string login_info = "";
        /// <summary>
        /// Holds the text that button1_Click shows when a login attempt fails.
        /// </summary>
        private string message = "";

        public login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the static login fields from the server reply. A rejected login returns normally
        /// with the reason in message. Exceptions from HttpUtils.Get are not caught here.
        /// </summary>
        public void userLogin(string loginName, string password)
        {
            // status is set to failed first, so any early return leaves the user logged out. uid,
            // username and vipstatus keep their old values until a success.
            status = "failed";
            login_info = "";
            MD5 md5 = MD5.Create();
            // Lower-case hex with the dashes removed: the 16-byte digest gives 32 characters.
            string md5Pwd = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLower();
            string url = "http://api.quabetix.cn/user/login.jsp?username=" + HttpUtility.UrlEncode(loginName) + "&password=" + md5Pwd + "&format=json";
            JObject jo = HttpUtils.str_to_json(HttpUtils.Get(url, Encoding.UTF8));
            // A null parse result and a non-success result both leave status as failed. The
            // server's message is shown when there is a reply, and a fixed text otherwise.
            if (jo == null || jo["result"].ToString() != "success")
            {
                message = jo == null ? "登录失败" : jo["message"].ToString();
                return;
            }
            status = "success";
            uid = jo["uid"].ToString();
            username = jo["username"].ToString();
            vipstatus = jo["vipStatus"].ToString();
            // The eight fields are joined with backslashes in the order listed on login_info. A
            // missing key adds an empty segment.
            login_info = jo["imgSrc"] + "\\" + username + "\\" + vipstatus + "\\" + jo["credits"] + "\\" + jo["email"] + "\\"
                + jo["sex"] + "\\" + uid + "\\" + jo["expireTime"];
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The login name is trimmed and the password is sent as typed. The same two values are
            // saved below.
            userLogin(textBox1.Text.Trim(), textBox2.Text);
            if (status != "success")
            {
                MessageBox.Show(message, "提示");
                return;
            }
            //保存登录信息，下次启动自动登录
            sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, "DELETE FROM userLogin");
            // Deleting before inserting keeps at most one saved login row.
            sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, "INSERT INTO userLogin(loginName,password) VALUES (@loginName, @password)",
                new SQLiteParameter[] { new SQLiteParameter("@loginName", textBox1.Text.Trim()), new SQLiteParameter("@password", textBox2.Text) });
            // Setting DialogResult closes the modal dialog, and ShowDialog returns OK.
            this.DialogResult = DialogResult.OK;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
