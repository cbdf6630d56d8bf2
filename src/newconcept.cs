/*
 * Part of a Windows Forms main window that restores a saved login at load, scales its controls
 * when resized, and exchanges files and JSON with web servers. On load it reads the first row of a
 * local SQLite login table, logs in again and splits the returned backslash-separated string into
 * the public login fields, then loads the avatar and clips it to a circle. Resizing depends on two
 * pieces of shared state: the form size captured at load in x and y, and per-control Tag strings
 * written by setTag. DownloadFile resumes partial files by comparing local length with a
 * HEAD-reported remote length. HttpPostData and HttpPostJson send synchronous POSTs and return the
 * response body as text, while mciReplacement and SubWindow wrap native winmm and user32 calls.
 */
using AutoUpdaterDotNET;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Media;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Linq;

namespace NewConcept
{
    public partial class newconcept : Form
    {
        #region 函数
        //回调声明  
        public delegate void ClosingHandler();

        //创建事件  
        public ClosingHandler MyHandler;

        //重写基类方法，窗口关闭之前的方法  
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Callers attach to this parameterless delegate to learn that the window is closing;
            // they get no event arguments and so cannot cancel the close.
            if (MyHandler != null)
            {
                MyHandler();
            }
            // Runs after the callback, so MyHandler subscribers run before handlers of the
            // FormClosing event raised by the base method.
            base.OnFormClosing(e);
        }
        #endregion

        #region 高速缓存
        /// <summary>
        /// Startup-relative paths: path_down is the "mp4" folder under the program directory and
        /// path_default a default image beside the executable.
        /// </summary>
        string path = Application.StartupPath;
        string path_down = Application.StartupPath + "\\mp4";
        string path_default = Application.StartupPath + "/default.jpeg";
        int newconcept_len = 0;
        #endregion

        string createtime = "";
        string voaid = "";
        int index = 0;

        #region oralTest缓存
        string path_oraltest = Application.StartupPath;
        /// <summary>
        /// word_score and content are filled elsewhere and accumulate until something clears them.
        /// </summary>
        List<float> word_score = new List<float>();
        List<string> content = new List<string>();
        int word_count = 0;
        #endregion

        #region login缓存
        public string logininfo = "";
        public string url = "";
        public string uid = "";
        public string name = "";
        public string vip = "";
        public string expiretime = "";
        public string jiFen = "";
        string path_url = Application.StartupPath + "\\vip.jpg";
        #endregion

        TextBox[] txtBoxs;
        /// <summary>
        /// Static, so these references are shared by every instance of this form.
        /// </summary>
        public static word w1;
        public static warn w2;
        int pageNow = 1;
        /// <summary>
        /// Passed to countPages at the end of loading.
        /// </summary>
        int series = 205;
        int pageNumber = 1;
        ArrayList listComment = new ArrayList();
        string button = "lesson";

        //HTTP协议下载音频
        private string voa_id2;
        private string url2;
        private float x;
        private float y;

        #region 配音缓存
        private int dubPageNow = 1;
        ArrayList list = new ArrayList();
        Dictionary<string, int> dicScore = new Dictionary<string, int>();
        Dictionary<string, string> dicUrl = new Dictionary<string, string>();
        Dictionary<string, double> dicDur = new Dictionary<string, double>();
        #endregion

        #region 配音返回
        /// <summary>
        /// Subclasses an existing native control window: AssignHandle routes the control's messages
        /// through a new SubWindow, whose WndProc re-applies ShowScrollBar with the given bar and
        /// show values.
        /// </summary>
        public static void SetScrollBar(IntPtr p_ControlHandle, int p_Horz, int p_Show)
        {
            // The SubWindow is not kept in a field; it stays attached to the handle through
            // AssignHandle.
            SubWindow sb = new SubWindow(p_Horz, p_Show);
            sb.AssignHandle(p_ControlHandle);
        }

        /// <summary>
        /// Native user32 call that shows or hides a window's scroll bar; SubWindow calls it on
        /// every intercepted message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowScrollBar", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int ShowScrollBar(IntPtr hWnd, int bar, int show);

        /// <summary>
        /// Native winmm MCI command interface; mciReplacement passes a null buffer and zero length,
        /// so no text result is returned, only the integer status.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winmm.dll", EntryPoint = "mciSendString")]
        private static extern int mciSendString(string strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);

        /// <summary>
        /// Holds the status of the last MCI command and the command text, both written by
        /// mciReplacement.
        /// </summary>
        private int syncMciResult;
        private string syncMciCommand;
        private System.Windows.Forms.Form formulario;
        private int page;
        private int i = 1;
        private string dubID;
        private string sound;
        private int enterX;
        private int enterY;
        private int totalPage;
        private int counts;
        /// <summary>
        /// Static, so one Form3 reference is shared across instances of this form.
        /// </summary>
        static Form3 form3 = null;
        #endregion

        #region 配音功能
        JObject dubJO;
        int dubPages;
        double start;
        double end;
        string newsID;
        string paraID;
        string idIndex;


        private System.Timers.Timer time;
        //预览、草稿回放的计时器
        private System.Timers.Timer timePlay;
        //等待播放到句末的计时器（pauseAtEnd）
        private System.Windows.Forms.Timer waitEnd;
        /// <summary>
        /// Action to run once the waitEnd timer finishes waiting for playback to reach the end of a
        /// sentence.
        /// </summary>
        private Action waitDone;
        double startCountDown;
        double endCountDown;
        decimal countDown;
        string audio;
        int aveScore;
        /// <summary>
        /// Static, so one ChatRoom reference is shared across instances of this form.
        /// </summary>
        static ChatRoom chat = null;
        #endregion

        #region 课程
        private int classNum;
        JObject jooWords;
        JObject jooEg;
        int jooNums;
        int wordPages;
        int jooPassNums = 0;
        int nowPage = 1;
        int breakTPage = 0;
        int s = 0;
        int unitID;
        int wordPageNow = 1;
        int fillCount;
        int currentPage = 1;
        int countWord = 0;
        int answerCount = 0;
        int trueNums = 0;
        int falseNums = 0;
        Label lableNext1;
        Label lableNext2;
        Label lableNext3;
        Label lableNext4;
        Label lableNext5;
        System.Timers.Timer timeNext;
        #endregion
        string shareUrl;
        string shareScore;
        Label labelExp1;
        int answerResult;

        //正在背诵
        string currentWord;
        #region 个人
        #region 我的视频
        int myVideoPage;
        int myVideoPageNow = 1;
        int myVideoNum;
        ArrayList wordList = new ArrayList();
        JObject joMyVideo;
        #endregion

        #region 草稿箱缓存
        string butFlag;
        int pageDraftNum;
        int pageDraftNow = 1;
        System.Collections.Generic.List<double> doubleDraftBoxList = new List<double>();
        string draftBoxFile;
        #endregion

        #region 下载缓存
        int downloadPage;
        int downloadPageNow = 1;
        #endregion

        #region 生词
        int newWordPage;
        int newWordPageNow = 1;
        /// <summary>
        /// Formatted once when the form is constructed, so it keeps that day's date for the life of
        /// the instance.
        /// </summary>
        string date = DateTime.Now.ToString("yyyy-MM-dd");
        #endregion
        #endregion

        #region 排行
        private int result;
        private string strSign_Ranking;
        private string typeRank;
        private string agreeID;
        private int startRank = 1;
        private PictureBox picReplayFather;
        private PictureBox picShareClose;
        private Label labelScoreClose;
        private PictureBox picRecOld;
        #endregion

        #region 控件
        private System.ComponentModel.IContainer components = null;
        private Label label5;
        private Button button1;
        private TableLayoutPanel tableLayoutPanel4;
        private Button button2;
        private Button button3;
        private Button button9;
        private PictureBox pictureBox2;
        private Label label20;
        private Label label19;
        private ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;
        private Button button8;
        private PictureBox pictureBox1;
        private Panel panel12;
        private Label label1;
        private Label label91;
        private Label label92;
        private Label label94;
        private Button button6;
        private Button button7;
        private PictureBox pictureBox3;
        private PictureBox pictureBox4;
        private PictureBox pictureBox5;
        private PictureBox pictureBox6;
        private Label label2;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label3;
        private Label label4;
        private Label label6;
        private Panel panel1;
        private Panel panel2;
        private Label label7;
        private Label label9;
        private Label label10;
        private Label label61;
        private PictureBox pictureBox18;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private Label label8;
        private Label label12;
        private Label label11;
        private Label label13;
        private Label label15;
        private Label label14;
        private Label label16;
        private Label label17;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer2;
        private Label label18;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer3;
        private Panel panel3;
        private Label label25;
        private Label label24;
        private Label label23;
        private Label label22;
        private Label label21;
        private Panel panel4;
        private Label label60;
        private Label label59;
        private TableLayoutPanel tableLayoutPanel18;
        private Panel panel5;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel8;
        private Label label49;
        private Label label48;
        private TextBox textBox1;
        private Label label39;
        private Label label38;
        private Label label37;
        private Label label95;
        private Panel panel6;
        private Panel panel7;
        private Panel panel9;
        private Panel panel10;
        private Label label45;
        private Label label41;
        private Label label40;
        private TableLayoutPanel tableLayoutPanel16;
        private Label label44_0;
        private Label label43;
        private Label label42;
        private Label label36;
        private Label label35;
        private Label label34;
        private Label label33;
        private Label label32;
        private Label label74;
        private Label label75;
        private Label label76;
        private Label label77;
        private Label label79;
        private Label label80;
        private Label label81;
        private Label label82;
        private Label label83;
        private Label label78;
        private TableLayoutPanel tableLayoutPanel15;
        private TableLayoutPanel tableLayoutPanel14;
        private Label label29;
        private Label label27;
        private Label label31;
        private Label label30;
        private Label label71;
        private Label label73;
        private TableLayoutPanel tableLayoutPanel13;
        private Label label28;
        private Label label26;
        private Label label44;
        private Panel panel11;
        private TableLayoutPanel tableLayoutPanel12;
        private Label label85;
        private Label label84;
        private Label label47;
        private Label label46;
        private Panel panel13;
        private Label label50;
        private Label label66;
        private TableLayoutPanel tableLayoutPanel3;
        private Panel panel14;
        private Label label51;
        private Label label52;
        private Panel panel15;
        private Label label99;
        private Label label101;
        private Label label102;
        private TableLayoutPanel tableLayoutPanel5;
        private Panel panel16;
        private Label label87;
        private Label label86;
        private Label label54;
        private Label label55;
        private Label label56;
        private TableLayoutPanel tableLayoutPanel6;
        private Label label58;
        private Label label57;
        private Label label62;
        private PictureBox pictureBox21;
        private ComboBox comboBox4;
        private PictureBox pictureBox20;
        private Label label89;
        private Label label69;
        private Label label72;
        private Label label88;
        private Panel panel17;
        private Label label53;
        private Label label93;
        private Label label64;
        private TextBox textBox2;
        private Label label63;
        private Panel panel18;
        private PictureBox pictureBox7;
        private Label label68;
        private Label label67;
        private Label label65;
        private Panel panel19;
        private Panel panel21;
        private Panel panel20;
        private Label label70;
        private Label label90;
        private Label label96;
        private Label label108;
        private Label label109;
        private Label label110;
        private PictureBox pictureBox16;
        private PictureBox pictureBox17;
        private PictureBox pictureBox19;
        private Label label111;
        private PictureBox pictureBox22;
        private Label label104;
        private Label label105;
        private Label label106;
        private PictureBox pictureBox12;
        private PictureBox pictureBox13;
        private PictureBox pictureBox14;
        private Label label107;
        private PictureBox pictureBox15;
        private Label label103;
        private Label label100;
        private Label label98;
        private PictureBox pictureBox11;
        private PictureBox pictureBox10;
        private PictureBox pictureBox9;
        private Label label97;
        private PictureBox pictureBox8;
        private Label label113;
        private Label label112;
        private Panel panel22;
        private Label label115;
        private Label label120;
        private Label label121;
        private Label label122;
        private PictureBox pictureBox27;
        private PictureBox pictureBox28;
        private PictureBox pictureBox29;
        private Label label123;
        private PictureBox pictureBox30;
        private Label label124;
        private Label label125;
        private Label label126;
        private PictureBox pictureBox31;
        private PictureBox pictureBox32;
        private PictureBox pictureBox33;
        private Label label127;
        private PictureBox pictureBox34;
        private Panel panel23;
        private Label label114;
        private Label label116;
        private Label label117;
        private Label label118;
        private PictureBox pictureBox23;
        private PictureBox pictureBox24;
        private PictureBox pictureBox25;
        private Label label119;
        private PictureBox pictureBox26;
        private Label label128;
        private Label label129;
        private Label label130;
        private PictureBox pictureBox35;
        private PictureBox pictureBox36;
        private PictureBox pictureBox37;
        private Label label131;
        private PictureBox pictureBox38;
        private Label label132;
        private Panel panel24;
        private Label label140;
        private Label label139;
        private Label label133;
        private Label label137;
        private Label label138;
        private TableLayoutPanel tableLayoutPanel7;
        private Label label134;
        private Label label135;
        private Label label136;
        private Label label141;
        private TableLayoutPanel tableLayoutPanel8;
        private Panel panel25;
        private TableLayoutPanel tableLayoutPanel9;
        private TableLayoutPanel tableLayoutPanel10;
        private TableLayoutPanel tableLayoutPanel11;
        private PictureBox pictureBox39;
        #endregion

        #region 构造
        /// <summary>
        /// Stores the supplied form and clears the pending MCI command without calling
        /// InitializeComponent, so none of the designer controls exist on an instance built this
        /// way.
        /// </summary>
        public newconcept(System.Windows.Forms.Form form)
        {
            formulario = form;
            syncMciCommand = "";
        }

        /// <summary>
        /// Starts an update check through AutoUpdater against the configured XML feed before the
        /// designer controls are created.
        /// </summary>
        public newconcept()
        {
            AutoUpdater.Start("https://speech.example/data/newconcept/PrimaryEnglish.xml", null);
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Runs one MCI command string and keeps its integer status in syncMciResult; null or empty
        /// commands are ignored.
        /// </summary>
        public void mciReplacement(string Command)
        {
            syncMciCommand = Command;
            if (!string.IsNullOrEmpty(syncMciCommand))
            {
                try
                {
                    // When called from a worker thread, Invoke runs the native call synchronously
                    // on the thread that owns the form, so the command is sent and the status
                    // stored before this method returns.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new Action(() =>
                        {
                            syncMciResult = mciSendString(syncMciCommand, null, 0, IntPtr.Zero);
                        }));
                    }
                    else
                    {
                        syncMciResult = mciSendString(syncMciCommand, null, 0, IntPtr.Zero);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions raised while sending the command are only written to the console,
                    // so syncMciResult keeps whatever value it had before.
                    Console.Write(ex);
                }
            }
        }

        /// <summary>
        /// Changes the cursor of the whole form rather than the sender control, so the hand cursor
        /// stays until a Mouseleave handler resets it.
        /// </summary>
        private void Mouseenter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Mouseleave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        #region 加载页面
        /// <summary>
        /// Load sequence: tooltips, baseline size for resizing, optional automatic re-login from
        /// the local database, avatar clipping, then countPages for the current series.
        /// </summary>
        private void newconcept_Load(object sender, EventArgs e)
        {
            ToolTip tips = new ToolTip();
            tips.AutoPopDelay = 1000;
            tips.ShowAlways = true;
            tips.SetToolTip(label94, "点击切换课程");

            ToolTip tips1 = new ToolTip();
            tips1.AutoPopDelay = 1000;
            tips1.ShowAlways = true;
            tips1.SetToolTip(axWindowsMediaPlayer1, "双击可放大");

            Control.CheckForIllegalCrossThreadCalls = false;
            // The size at load is the baseline for oraltest_Resize; e.g. a form loaded at 800 wide
            // and later resized to 1200 gives a horizontal scale of 1.5.
            x = this.Width;
            y = this.Height;

            // Only the first returned row is used; with no rows the user stays logged out and
            // label20 and button9 keep their designer values.
            string strLogin = "SELECT loginName,password FROM userLogin";
            DataTable dtLogin = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, strLogin, null);
            Console.WriteLine("dtLoginstr---" + dtLogin.ToString());
            // A non-empty result from userLogin is expected to hold at least eight
            // backslash-separated fields in this order: avatar URL, name, vip flag, points, email,
            // sex, uid and expiry time; fewer fields throw IndexOutOfRangeException here.
            if (dtLogin.Rows.Count != 0)
            {
                login login = new login();
                login.userLogin(dtLogin.Rows[0]["loginName"].ToString(), dtLogin.Rows[0]["password"].ToString());
                logininfo = login.login_info;
                if (logininfo == "")
                {
                    Console.Write("没有传过来值");
                }
                else
                {
                    url = logininfo.Split('\\')[0];
                    name = logininfo.Split('\\')[1];
                    vip = logininfo.Split('\\')[2];
                    jiFen = logininfo.Split('\\')[3];
                    string email = logininfo.Split('\\')[4];
                    string sex = logininfo.Split('\\')[5];
                    uid = logininfo.Split('\\')[6];
                    expiretime = logininfo.Split('\\')[7];
                    #region 头像
                    if (vip.Equals("1"))
                    {
                        try
                        {
                            // PictureBox.Load fetches the image synchronously from the URL; a
                            // failed fetch is caught and only logged, leaving the current image in
                            // place.
                            pictureBox2.Load(url);
                            Console.WriteLine("path_url----" + path_url);
                        }
                        catch
                        {
                            Console.Write("pass");
                        }
                    }
                    else
                    {
                        try
                        {
                            pictureBox2.Load(url);
                        }
                        catch
                        {
                            Console.Write("pass");
                        }
                    }
                    #endregion
                    label20.Visible = true;
                    label20.Text = name;
                    button9.Text = "退出登录";
                }
            }

            // Runs after the avatar is loaded and uses pictureBox2's size at this moment.
            drawCircle(sender, e);
            countPages(series);
        }
        #endregion

        /// <summary>
        /// Clips pictureBox2 to the ellipse inscribed in its client rectangle; the Region is fixed,
        /// so resizing the box later does not reshape the clip.
        /// </summary>
        void drawCircle(object sender, EventArgs e)
        {
            //使用GraphicsPath设置圆
            GraphicsPath grap = new GraphicsPath();
            grap.AddEllipse(pictureBox2.ClientRectangle);
            Region ellipseR = new Region(grap);
            pictureBox2.Region = ellipseR;
            grap.Dispose();
        }

        #region 跳转页面
        /// <summary>
        /// Shows a child audio form centered on screen and hides this one; this.Show is attached to
        /// the child's closing handler so this window reappears when the child closes.
        /// </summary>
        private void CreateChildForm(audio childForm)
        {
            // Setting MdiParent requires this form to be an MDI container.
            childForm.MdiParent = this;
            childForm.StartPosition = FormStartPosition.CenterScreen;
            childForm.myHandler += new audio.ClosingHandler(this.Show);
            this.Hide();
            childForm.Show();
        }
        #endregion

        #region 获取文件大小
        /// <summary>
        /// Asks the server for a resource's size with a HEAD request and a five second timeout.
        /// </summary>
        static long GetHttpLength(string url)
        {
            long leng = 0;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                myReq.Method = "HEAD";
                myReq.Timeout = 5000;
                HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse();
                // Any status other than 200 leaves the length at 0; with a 200 and no
                // Content-Length header, HttpWebResponse reports -1.
                if (myResp.StatusCode == HttpStatusCode.OK)
                {
                    leng = myResp.ContentLength;
                }
                myResp.Close();
                return leng;
            }
            catch
            {
                // Timeouts, bad URLs and error statuses that throw all map to 0, the same value as
                // an empty resource.
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Downloads sourceFile into the folder desFile, resuming a partial local copy, and returns
        /// true once the whole stream has been written or the local file already matches the remote
        /// length.
        /// </summary>
        public static bool DownloadFile(string sourceFile, string desFile, ProgressBar prog, System.Windows.Forms.Label label1)
        {
            float value = 0;
            bool fileBool = false;
            long startPosition = 0;
            FileStream writeStream = null;
            Stream readStream = null;
            string fileName = sourceFile.Substring(sourceFile.LastIndexOf("/") + 1);
            //如果本地文件存在则进行续传
            if (desFile.EndsWith("\\"))
            {
                desFile += fileName;
            }
            else
            {
                desFile += "\\" + fileName;
            }
            try
            {
                // An existing file is treated as a partial download: its length is both the resume
                // offset and the value compared with the remote size.
                if (File.Exists(desFile))
                {
                    writeStream = File.OpenWrite(desFile);
                    startPosition = writeStream.Length;
                    long result = GetHttpLength(sourceFile);
                    // Equal sizes mean the download is already complete; returning here still runs
                    // the finally block, which closes writeStream.
                    if (startPosition == result)
                    {
                        return true;
                    }
                    // Moves the write position to the end of the existing data so new bytes are
                    // appended, e.g. a 4000-byte local file continues writing at byte 4000.
                    writeStream.Seek(startPosition, SeekOrigin.Current);
                }
                else
                {
                    writeStream = new FileStream(desFile, FileMode.Create);
                    startPosition = 0;
                }
                HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(sourceFile);
                if (startPosition > 0)
                {
                    // Asks the server for bytes from startPosition to the end, so the response
                    // body holds only the missing part.
                    myRequest.AddRange(startPosition);//追加断点的位置
                }
                readStream = myRequest.GetResponse().GetResponseStream();
                //获取下载文件的大小
                long totalLength = myRequest.GetResponse().ContentLength;
                if (prog != null)
                {
                    // For a resumed download the content length is the remaining byte count, and
                    // totalBytes counts only this session, so Value and Maximum stay on the same
                    // scale.
                    prog.Maximum = (int)totalLength;
                }
                long totalBytes = 0;
                // Reads in 512-byte blocks until Read returns 0, which marks the end of the
                // response stream.
                byte[] byteSize = new byte[512];
                int downloadSize = 0;
                downloadSize = readStream.Read(byteSize, 0, 512);
                while (downloadSize > 0)
                {
                    totalBytes += downloadSize;
                    // The loop runs on the calling UI thread, so DoEvents keeps the window
                    // repainting and the progress bar updating during the download.
                    Application.DoEvents();
                    writeStream.Write(byteSize, 0, downloadSize);
                    if (prog != null)
                    {
                        prog.Value = (int)totalBytes;
                    }
                    downloadSize = readStream.Read(byteSize, 0, 512);
                    value = Convert.ToSingle(totalBytes) / Convert.ToSingle(totalLength) * 100;
                    Application.DoEvents();
                }
                // Reached only when the loop ends without an exception; on failure the partial
                // file remains on disk and the next call resumes from its length.
                fileBool = true;
            }
            catch
            {
                Console.Write("下载失败");
            }
            finally
            {
                // Both streams are closed here on success, failure and the early return alike, so
                // the file handle is released in every case.
                if (readStream != null)
                {
                    readStream.Close();
                    readStream.Dispose();
                }
                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                }
            }
            return fileBool;
        }

        #region 绑定事件
        /// <summary>
        /// Reports whether any handler registered on con under the Control class's private
        /// EventText key has a method named eventName.
        /// </summary>
        private bool IsBindEvent(Type type, Control con, String eventName)
        {
            bool r = false;
            // Reads the protected Events list through reflection; type must expose that non-public
            // instance property or pi is null and the next line throws.
            PropertyInfo pi = type.GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance);
            EventHandlerList ehl = (EventHandlerList)pi.GetValue(con, null);
            // The static EventText field of Control is the key under which this handler list is
            // stored in the EventHandlerList.
            FieldInfo fi = typeof(Control).GetField("EventText", BindingFlags.NonPublic | BindingFlags.Static);
            Delegate d = ehl[fi.GetValue(null)];
            // No registered handlers gives a null delegate, so the answer is false.
            if (d == null)
            {
                return r;
            }
            Delegate[] dels = d.GetInvocationList();
            foreach (Delegate del in dels)
            {
                // Matches only on the handler's method name, so same-named methods on different
                // objects all count.
                if (del.Method.Name == eventName)
                {
                    r = true;
                    break;
                }
            }
            return r;
        }
        #endregion

        #region 屏幕自适应
        //专场窗口大小
        private void setTag(Control cons)
        {
            foreach (Control con in cons.Controls)
            {
                // Records each control's original width, height, left, top and font size as
                // "w;h;l;t;size", e.g. "100;30;10;20;9", and recurses so nested controls are
                // tagged too.
                con.Tag = con.Width.ToString() + ";" + con.Height.ToString() + ";" + con.Left.ToString() + ";" + con.Top.ToString() + ";" + con.Font.Size.ToString();
                if (con.Controls.Count > 0)
                {
                    setTag(con);
                }
            }
        }

        //窗口大小改变
        private void oraltest_Resize(object sender, EventArgs e)
        {
            // Scale factors are current size over the load-time size in x and y; e.g. 1200x600
            // against 800x600 gives newX 1.5 and newY 1.
            float newX = this.Width / x;
            float newY = this.Height / y;
            setControls(newX, newY, this);
        }

        //专场窗口大小
        private void setControls(float newx, float newy, Control cons)
        {
            // Always scales from the values stored in Tag rather than current sizes, so repeated
            // resizes do not compound rounding errors.
            foreach (Control con in cons.Controls)
            {
                // Controls without a Tag are skipped together with all their children, so setTag
                // must have run over the control tree for any resizing to happen.
                if (con.Tag != null)
                {
                    string[] mytag = con.Tag.ToString().Split(new char[] { ';' });
                    con.Width = Convert.ToInt32(Convert.ToSingle(mytag[0]) * newx);
                    con.Height = Convert.ToInt32(Convert.ToSingle(mytag[1]) * newy);
                    con.Left = Convert.ToInt32(Convert.ToSingle(mytag[2]) * newx);
                    con.Top = Convert.ToInt32(Convert.ToSingle(mytag[3]) * newy);
                    // Font size follows only the vertical factor; with newY 1 a 9-point font stays
                    // 9 points even when the width grows.
                    Single currentSize = Convert.ToSingle(mytag[4]) * newy;
                    con.Font = new Font(con.Font.Name, currentSize, con.Font.Style, con.Font.Unit);
                    if (con.Controls.Count > 0)
                    {
                        setControls(newx, newy, con);
                    }
                }
            }
        }
        #endregion

        #region 文件上传
        //配音 上传视频  视频网址 Content-Type:application/json,或者 application/x-www-form-urlencoded"

        public static string HttpPostData(string url, int timeOut, string fileKeyName, string filePath, Dictionary<string, string> list)
        {
            // Sends filePath and the form fields in list as one multipart/form-data POST and
            // returns the response body read as UTF-8.
            string responseString;

            var memStream = new MemoryStream();
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            //分隔符
            var boundary = "---------------" + DateTime.Now.Ticks.ToString("x");
            //分隔符
            var beginBoundary = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            // The file is opened before any request is made, so a missing or locked file throws
            // before anything is sent.
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            //最后的结束符
            var endBoundary = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");

            //设置属性
            webRequest.Method = "POST";
            webRequest.Timeout = timeOut;
            // The boundary is derived from the current tick count in hex, making a collision with
            // the file content unlikely.
            webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            //写入文件
            string fileName=filePath.Substring(filePath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            // The part name comes from fileKeyName and the filename from the text after the last
            // slash or backslash in filePath.
            string filePartHeader =
                "Content-Disposition: form-data; name=\"{0}\"; filename=\"" + fileName + "\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\n";
            var header = string.Format(filePartHeader, fileKeyName, filePath);
            var headerbytes = Encoding.UTF8.GetBytes(header);

            // The whole body is built in a MemoryStream first, so the file is held in memory in
            // full and the exact length is known before sending.
            memStream.Write(beginBoundary, 0, beginBoundary.Length);
            memStream.Write(headerbytes, 0, headerbytes.Length);

            var buffer = new byte[1024];
            int bytesRead;

            // Copies the file in 1024-byte blocks until Read returns 0.
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                memStream.Write(buffer, 0, bytesRead);
            }
            fileStream.Close();

            //写入字符串的Key
            var stringKeyHeader = "--" + boundary +
                                   "\r\nContent-Disposition: form-data; name=\"{0}\"" +
                                   "\r\n\r\n{1}\r\n";

            // Each dictionary entry becomes its own form-data part, with the key as the part name
            // and the value as its body.
            foreach (byte[] formItemBytes in from string key in list.Keys
                                             select string.Format(stringKeyHeader, key, list[key])
                                                 into formitem
                                             select Encoding.UTF8.GetBytes(formitem))
            {
                memStream.Write(formItemBytes, 0, formItemBytes.Length);
            }

            //写入最后的结束边界符
            memStream.Write(endBoundary, 0, endBoundary.Length);

            // ContentLength must be set before GetRequestStream, since the request is sent with a
            // fixed length rather than chunked.
            webRequest.ContentLength = memStream.Length;

            var requestStream = webRequest.GetRequestStream();

            // Rewinds the buffer so the full body is read out from the start for writing to the
            // request stream.
            memStream.Position = 0;
            var tempBuffer = new byte[memStream.Length];
            memStream.Read(tempBuffer, 0, tempBuffer.Length);
            memStream.Close();

            requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            requestStream.Close();

            // GetResponse throws WebException for error statuses, so such failures reach the
            // caller instead of returning text.
            var httpWebResponse = (HttpWebResponse)webRequest.GetResponse();

            using (StreamReader httpStreamReader = new
                StreamReader(httpWebResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")))
            {
                responseString = httpStreamReader.ReadToEnd();
            }

            fileStream.Close();
            httpWebResponse.Close();
            webRequest.Abort();

            return responseString;
        }

        public static string HttpPostJson(string url, string json)
        {
            // Posts the JSON text as a UTF-8 body with a JSON content type and returns the
            // response body as a string.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";//必须书JSON格式发送  
            byte[] payload;
            //将Json字符串转化为字节  
            payload = System.Text.Encoding.UTF8.GetBytes(json);
            //设置请求的ContentLength   
            request.ContentLength = payload.Length;
            // ContentLength is set from the encoded byte count, not the string length, so
            // multi-byte characters are counted correctly.
            Stream writer = request.GetRequestStream();
            writer.Write(payload, 0, payload.Length);
            writer.Close();
            // Error statuses throw WebException from GetResponse, so callers only get a string
            // when the server answers successfully.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader sReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));
            string s = sReader.ReadToEnd();
            response.Close();
            return s;
        }


        #endregion

        #region 配音操作
        /// <summary>
        ///方法的重写   SetScrollBar(System.Windows.Forms.NewWindow.IWin32Window,SBS_HORZ,SB_CTL)
        /// </summary>
        internal class SubWindow : System.Windows.Forms.NativeWindow
        {
            /// <summary>
            /// Bar selector and show flag given to ShowScrollBar each time an intercepted message
            /// arrives.
            /// </summary>
            private int m_Hrz;
            private int m_Show;

            public SubWindow(int p_Hrz, int p_Show)
            {
                m_Hrz = p_Hrz;
                m_Show = p_Show;
            }

            /// <summary>
            /// Handles messages for the window assigned in SetScrollBar.
            /// </summary>
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                switch (m.Msg)
                {
                    // Message 0x114 is answered here: the scroll bar state is set again, the
                    // result is set to 1 and the message is not passed on.
                    case 0x114:
                        newconcept.ShowScrollBar(this.Handle, m_Hrz, m_Show);
                        m.Result = new IntPtr(1);
                        break;
                    default:
                        // Every other message goes to the default window procedure.
                        base.DefWndProc(ref m);
                        break;
                }
            }


        }
        #endregion
    }
}
