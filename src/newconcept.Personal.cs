/*
 * Handles the form's personal area: a word quiz, a word favorite toggle, saving dubbing drafts,
 * and a three-tab list of drafts, published works and downloaded lessons. Quiz option clicks mark
 * the chosen answer, update the right and wrong counters, and add one record per question to
 * wordList. Saving copies the recorded audio folder into a new folder named by a GUID and adds a
 * draft_box row holding the cue times. The three tabs share tableLayoutPanel3 and show five rows
 * per page; butFlag tells the previous and next labels which page counter to move. Opening a draft
 * starts a 100 ms timer that plays each saved recording in the third player when the lesson track
 * reaches that recording's cue time.
 */
using AxWMPLib;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Timers;
using System.Media;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using NewConcept.common;
using System.Data;
using System.Security.Policy;
using System.Runtime.InteropServices.ComTypes;
using System.Web.Script.Serialization;
using System.Threading;
using System.Drawing.Imaging;
using NewConcept;
using System.Drawing.Drawing2D;
using System.Runtime;
using AutoUpdaterDotNET;
using System.Diagnostics.Eventing.Reader;

namespace NewConcept
{
    public partial class newconcept : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handles a click on one quiz option. The option is correct when its text equals
        /// labelExp1's text, so labelExp1 is the option that holds the right answer. The result
        /// goes into answerResult and the counters, and a record is added to wordList.
        /// </summary>
        private void label40_Click(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            // A question is answered once: later clicks on its options record nothing.
            if (answerCount != 0)
            {
                return;
            }
            // The button to go on is built new on each accepted click and is added to
            // tableLayoutPanel16 only inside the branches below. Its Click goes to label29_Click,
            // which moves the quiz on.
            Label lableNext = new Label();
            lableNext.AutoSize = false;
            lableNext.TabIndex = 0;
            lableNext.Name = "LableNext";
            lableNext.Text = "下一题";
            lableNext.TextAlign = ContentAlignment.MiddleCenter;
            lableNext.Anchor = AnchorStyles.None;
            lableNext.BackColor = Color.Transparent;
            lableNext.Font = new Font("楷体", 15F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            lableNext.ForeColor = Color.White;
            lableNext.Image = Image.FromFile(Application.StartupPath + @"/image/next.png");
            lableNext.Size = new Size(111, 43);
            lableNext.Click += new System.EventHandler(this.label29_Click);
            lableNext.Cursor = Cursors.Hand;

            // answerCount is known to be zero here because of the guard above, so only countWord
            // against jooNums picks the branch. A lower countWord means more questions follow; an
            // equal one means this is the last question, and the button text changes to "完成". If
            // countWord is above jooNums, neither branch runs and answerCount stays zero.
            if (answerCount == 0 && countWord < jooNums)
            {
                // On a miss, the chosen option gets the wrong-answer image and labelExp1 gets the
                // right-answer image, so both show at once.
                if (label.Text.Equals(labelExp1.Text))
                {
                    label.Image = Image.FromFile(Application.StartupPath + @"/image/bg_right.png");
                    Console.WriteLine("答对了");
                    trueNums = trueNums + 1;
                    tableLayoutPanel16.Controls.Add(lableNext);
                    answerResult = 1;
                }
                else
                {
                    label.Image = Image.FromFile(Application.StartupPath + @"/image/bg_wrong.png");
                    labelExp1.Image = Image.FromFile(Application.StartupPath + @"/image/bg_right.png");
                    Console.WriteLine("答错了");
                    falseNums = falseNums + 1;
                    tableLayoutPanel16.Controls.Add(lableNext);
                    answerResult = 0;
                }
                // Setting answerCount to 1 makes the guard at the top reject further clicks on
                // this question's options until other code sets it back to zero.
                answerCount = answerCount + 1;
            }
            else if (answerCount == 0 && countWord == jooNums)
            {
                if (label.Text.Equals(labelExp1.Text))
                {
                    label.Image = Image.FromFile(Application.StartupPath + @"/image/bg_right.png");
                    Console.WriteLine("答对了");
                    trueNums = trueNums + 1;
                    lableNext.Text = "完成";
                    tableLayoutPanel16.Controls.Add(lableNext);
                    answerResult = 1;
                }
                else
                {
                    label.Image = Image.FromFile(Application.StartupPath + @"/image/bg_wrong.png");
                    labelExp1.Image = Image.FromFile(Application.StartupPath + @"/image/bg_right.png");
                    Console.WriteLine("答错了");
                    falseNums = falseNums + 1;
                    lableNext.Text = "完成";
                    tableLayoutPanel16.Controls.Add(lableNext);
                    answerResult = 0;
                }
                // As in the branch above, this count is what blocks a second answer on the last
                // question.
                answerCount = answerCount + 1;
            }

            Console.WriteLine("unitID---" + unitID);
            Console.WriteLine("countWord---" + countWord);
            Console.WriteLine("labelExp1.Text---" + labelExp1.Text);
            Console.WriteLine("label.Text---" + label.Text);

            // One record is built for each click that gets past the guard. AnswerResut is 1 for
            // right and 0 for wrong, and TestId is the current countWord. BeginTime and TestTime
            // both take the same date field, and the key names are kept exactly as written.
            Dictionary<string, object> jo = new Dictionary<string, object>();
            jo.Add("AnswerResut", answerResult);
            jo.Add("BeginTime", date);
            jo.Add("Category", "单词闯关");
            jo.Add("LessonId", unitID);
            jo.Add("RightAnswer", labelExp1.Text);
            jo.Add("TestId", countWord);
            jo.Add("TestMode", "W");
            jo.Add("TestTime", date);
            jo.Add("UserAnswer", label.Text);
            wordList.Add(jo);
        }

        /// <summary>
        /// Asks for confirmation before leaving the quiz. OK resets countWord and trueNums and
        /// hides panels 9 and 10. Cancel changes nothing except a console line.
        /// </summary>
        private void label41_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("尚未闯关成功，即将退出？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.OK)
            {
                countWord = 0;
                trueNums = 0;
                panel9.Hide();
                panel10.Hide();
            }
            else
            {
                Console.WriteLine("取消删除！");
            }
        }

        /// <summary>
        /// Toggles the current word in the local newword table. label43.Name holds the state: "收藏"
        /// means the word is not saved yet, and "取消收藏" means it is saved.
        /// </summary>
        private void label43_Click(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            string sUid = login.uid;
            // currentPage is 1-based, so page 1 reads item 0 of jooWords["data"].
            string word = (string)jooWords["data"][currentPage - 1]["word"];
            currentWord = word;
            string pron = (string)jooWords["data"][currentPage - 1]["pron"];
            string def = (string)jooWords["data"][currentPage - 1]["def"];
            string sentence = (string)jooWords["data"][currentPage - 1]["Sentence"];
            string sentence_cn = (string)jooWords["data"][currentPage - 1]["Sentence_cn"];
            string url = "http://word.quabetix.cn/words/apiWord.jsp?q=" + word;
            // The web lookup runs before the login check, so it is made whether or not the user is
            // logged in. Only its audio field is used.
            JObject jo = common.HttpUtils.XmlWebToJson(url);
            string audio = (string)jo["data"]["audio"];
            string dt = DateTime.Now.ToString();
            if (login.status.Equals("success"))
            {
                if (label.Name == "收藏")
                {
                    // The icon and name flip before the insert. If the insert throws, the catch
                    // puts both back so the label matches the table.
                    label43.Image = Image.FromFile(Application.StartupPath + @"/image/wsc2.png");
                    label43.Name = "取消收藏";
                    string insSql = "INSERT INTO newword(word,pron,word_cn,audio,sentence,sentence_cn) VALUES (@word, @pron, @word_cn, @audio, @sentence, @sentence_cn)";
                    // Each null JSON field is stored as an empty string, so a missing pron or
                    // sentence does not stop the insert.
                    SQLiteParameter[] insParams = new SQLiteParameter[]
                    {
                        new SQLiteParameter("@word", word ?? ""),
                        new SQLiteParameter("@pron", pron ?? ""),
                        new SQLiteParameter("@word_cn", def ?? ""),
                        new SQLiteParameter("@audio", audio ?? ""),
                        new SQLiteParameter("@sentence", sentence ?? ""),
                        new SQLiteParameter("@sentence_cn", sentence_cn ?? "")
                    };
                    try
                    {
                        int result = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, insSql, insParams);
                    }
                    catch
                    {
                        Console.WriteLine("插入失败");
                        label43.Name = "收藏";
                        label43.Image = Image.FromFile(Application.StartupPath + @"/image/wsc1.png");
                    }
                }
                else
                {
                    // When unsaving, the icon and name flip first and stay flipped even if the
                    // delete fails, since that catch only logs.
                    label43.Name = "收藏";
                    label43.Image = Image.FromFile(Application.StartupPath + @"/image/wsc1.png");
                    // The delete matches on word, so it removes every row holding that word,
                    // including any repeated inserts.
                    string delSql = "DELETE FROM newword WHERE word=@word";
                    SQLiteParameter[] delParams = new SQLiteParameter[]
                    {
                        new SQLiteParameter("@word", word ?? "")
                    };
                    Console.WriteLine(delSql);
                    try
                    {
                        int result = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, delSql, delParams);
                        Console.WriteLine(result);
                    }
                    catch
                    {
                        Console.WriteLine("删除失败");
                    }
                }
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Returns to the list view: clears state through doClear, shows panels 6, 8 and 11, hides
        /// panel13, and stops all three players.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            doClear();
            label91.Hide();
            panel6.Show();
            panel8.Show();
            panel11.Show();
            panel13.Hide();
            this.axWindowsMediaPlayer1.Ctlcontrols.stop();
            this.axWindowsMediaPlayer2.Ctlcontrols.stop();
            this.axWindowsMediaPlayer3.Ctlcontrols.stop();

        }

        /// <summary>
        /// Opens the VIP dialog modally with the url, name, vip and expiretime fields, but only
        /// after a successful login.
        /// </summary>
        private void label46_Click_1(object sender, EventArgs e)
        {
            if (login.status.Equals("success"))
            {
                vipinfo vipInfo = new vipinfo(url, name, vip, expiretime);
                Console.WriteLine("vip--" + vip);
                vipInfo.ShowDialog();
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Saves the current dubbing as a draft. A new folder under save is named by a GUID,
        /// path\audio is copied into it, and a draft_box row ties that folder to the lesson newsID.
        /// </summary>
        private void label25_Click(object sender, EventArgs e)
        {
            //页面11上的保存按钮
            label25.Hide();
            DateTime dt;
            dt = DateTime.Now;
            dt = dt.ToLocalTime();
            string now = dt.ToString();
            // The "N" format gives 32 hex digits with no hyphens. This string is both the folder
            // name and the file column value, and it is later used to find the recordings and to
            // delete the folder.
            string guid = Guid.NewGuid().ToString("N");
            string path1 = path + @"\audio";
            string path2 = path + @"\save\" + guid;
            if (!Directory.Exists(path2))
            {
                Directory.CreateDirectory(path2);
            }
            Console.WriteLine(guid);
            //List<double> 转 string
            string startList = string.Join(",", list.ToArray());
            Console.WriteLine(startList);
            //使用CopyDirectory方法进行文件夹拷贝
            Console.WriteLine(newsID);
            Console.WriteLine(list.Count);
            // The target folder was created just above, and it must exist because CopyDirectory
            // only creates subfolders.
            CopyDirectory(path1, path2);
            // newsID and list.Count are written straight into the SQL text. The folder name, the
            // start string and the time go in as parameters.
            string insSql = "INSERT INTO draft_box (voa_id, file, num, start, time) VALUES (" + newsID + ", @file, " + list.Count + ", @start, @time)";
            SQLiteParameter[] insParams = new SQLiteParameter[]
            {
                new SQLiteParameter("@file", guid),
                new SQLiteParameter("@start", startList),
                new SQLiteParameter("@time", now)
            };
            int result = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, insSql, insParams);
            Console.WriteLine("insSql---" + insSql);
            MessageBox.Show("保存成功！");
        }

        /// <summary>
        /// Copies the files and subfolders of srcPath into destPath, recursing into each subfolder
        /// and overwriting files that already exist. destPath itself must already exist. The catch
        /// rethrows, so any IO error reaches the caller unchanged.
        /// </summary>
        public static void CopyDirectory(string srcPath, string destPath)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);

                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //获取目录下（不包含子目录）的文件和子目录
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)     //判断是否文件夹
                    {
                        if (!Directory.Exists(destPath + @"\" + i.Name))
                        {
                            Directory.CreateDirectory(destPath + @"\" + i.Name);   //目标目录下不存在此文件夹即创建子文件夹
                        }
                        // The subfolder is created first, so the recursive call always has an
                        // existing destination.
                        CopyDirectory(i.FullName, destPath + @"\" + i.Name);    //递归调用复制子文件夹
                    }
                    else
                    {
                        File.Copy(i.FullName, destPath + @"\" + i.Name, true);      //不是文件夹即复制文件，true表示可以覆盖同名文件
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens "my dubbing" after a login check. It stops all players, sets up the panels, loads
        /// the published tab through label52_Click, and then runs doClear.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            //我配音的
            if (login.status.Equals("success"))
            {
                axWindowsMediaPlayer1.Ctlcontrols.stop();
                axWindowsMediaPlayer2.Ctlcontrols.stop();
                axWindowsMediaPlayer3.Ctlcontrols.stop();

                panel15.Hide();
                panel16.Hide();
                label91.Hide();
                panel6.Show();
                panel8.Show();
                panel11.Show();
                panel13.Show();
                label52_Click(sender, e);
                doClear();
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Loads the user's published works from the web service into joMyVideo and derives the
        /// paging values. myVideoNum is the count capped at 5, and myVideoPage is the count divided
        /// by 5, rounded up. For example, a count of 12 gives myVideoNum 5 and myVideoPage 3, and a
        /// count of 0 gives 0 for both.
        /// </summary>
        private void label52_Click(object sender, EventArgs e)
        {

            //已配音的
            butFlag = "已发布";
            label51.ForeColor = Color.White;
            label52.ForeColor = Color.Orange;
            label53.ForeColor = Color.White;
            string iuserurl = "http://voa.quabetix.cn/voa/getTalkShowOtherWorks.jsp?uid=" + login.uid;
            Console.WriteLine("已发布---" + iuserurl);
            string newpage = common.HttpUtils.Get(iuserurl, Encoding.GetEncoding("utf-8"));
            joMyVideo = common.HttpUtils.str_to_json(newpage);
            Console.WriteLine(joMyVideo);
            Console.WriteLine(joMyVideo["count"]);
            //根据count判断加载几个
            if ((int)joMyVideo["count"] < 5)
            {
                myVideoNum = (int)joMyVideo["count"];
            }
            else
            {
                myVideoNum = 5;
            }
            //根据count计算页码
            if ((int)joMyVideo["count"] % 5 == 0)
            {
                myVideoPage = (int)joMyVideo["count"] / 5;
            }
            else
            {
                myVideoPage = (int)joMyVideo["count"] / 5 + 1;
            }
            // A delete can leave the page shown past the last one.
            if (myVideoPageNow > myVideoPage && myVideoPage > 0)
            {
                myVideoPageNow = myVideoPage;
            }
            showMyVideo();

        }

        /// <summary>
        /// Draws the current page of joMyVideo. Row i reads item (myVideoPageNow - 1) * 5 + i, and
        /// the loop stops at myVideoNum rows or at the end of the data. For example, with a count
        /// of 12 on page 3, only items 10 and 11 are drawn.
        /// </summary>
        private void showMyVideo()
        {
            //清除原有TableLayoutPanel内的内容
            tableLayoutPanel3.Controls.Clear();
            for (int i = 0; i < myVideoNum && (myVideoPageNow - 1) * 5 + i < (int)joMyVideo["count"]; i++)
            {
                string voaID = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["TopicId"]).ToString();
                string publishUrl = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["videoUrl"]).ToString();
                string good = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["agreeCount"]).ToString();
                string time = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["CreateDate"]).ToString();
                string title_cn = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["Title_cn"]).ToString();
                string title = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["Title"]).ToString();
                string id = ((Object)joMyVideo["data"][(myVideoPageNow - 1) * 5 + i]["id"]).ToString();
                string img = "http://static.quabetix.cn/images/voa/" + voaID + ".jpg";
                //生成label
                Label label = new Label();
                label.MouseEnter += new System.EventHandler(this.Mouseenter);
                label.MouseLeave += new System.EventHandler(this.Mouseleave);
                label.Size = new Size(500, 100);
                label.BackColor = Color.White;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Font = new Font("楷体", 14);
                label.Text = title_cn + "\r\n点赞数：" + good + "\r\n时间：" + time;
                // Opening a work hides the list panels, calls pictureBox18_Click_1, shows panel1,
                // sets dubID, and plays the published video in player1 with sound on.
                label.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    panel4.Hide();
                    panel13.Hide();
                    panel11.Hide();
                    panel10.Hide();
                    panel9.Hide();
                    panel7.Hide();
                    panel8.Hide();
                    pictureBox18_Click_1(null, null);
                    panel1.Show();
                    label8.Text = title;
                    dubID = voaID;
                    axWindowsMediaPlayer1.URL = "http://static.quabetix.cn/" + publishUrl;
                    axWindowsMediaPlayer1.settings.mute = false;
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                });
                PictureBox pictureBox1 = new PictureBox();
                pictureBox1.Anchor = AnchorStyles.None;
                pictureBox1.BackColor = Color.Transparent;
                pictureBox1.Size = new Size(150, 100);
                pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox1.TabStop = false;
                // PictureBox.Load downloads the picture synchronously, so each row waits for its
                // thumbnail before the next row is built.
                pictureBox1.Load(img);
                PictureBox pictureBox2 = new PictureBox();
                pictureBox2.Anchor = AnchorStyles.None;
                pictureBox2.BackColor = Color.Transparent;
                pictureBox2.Size = new Size(35, 35);
                pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox2.TabStop = false;
                pictureBox2.Image = Image.FromFile(Application.StartupPath + @"/image/del2.png");
                // After confirmation, calls the delete service with the user id and the work id.
                // The reply is not read. label52_Click then fetches and counts the list again,
                // which is where the page clamp applies if the last page emptied.
                pictureBox2.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    DialogResult dr = MessageBox.Show("是否确认要删除？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.OK)
                    {
                        Console.WriteLine("确定删除！");
                        string urlDel = "http://voa.quabetix.cn/voa/delShuoshuo.jsp?userid=" + login.uid + "&id=" + id;
                        string jo = common.HttpUtils.Get(urlDel, Encoding.GetEncoding("utf-8"));
                        label52_Click(sender1, e1);
                    }
                    else
                    {
                        Console.WriteLine("取消删除！");
                    }
                });

                // Each row uses three columns: the thumbnail in 0, the text in 1, and the delete
                // icon in 2, all in row i.
                tableLayoutPanel3.Controls.Add(pictureBox1, 0, i);
                tableLayoutPanel3.Controls.Add(label, 1, i);
                tableLayoutPanel3.Controls.Add(pictureBox2, 2, i);
            }

        }

        /// <summary>
        /// Switches to the drafts tab. It counts the draft_box rows and sets pageDraftNum to the
        /// count divided by 5, rounded up. For example, 7 drafts give 2 pages and 10 give 2.
        /// pageDraftNow is kept as it was.
        /// </summary>
        private void label51_Click(object sender, EventArgs e)
        {
            //草稿箱
            butFlag = "草稿箱";
            label51.ForeColor = Color.Orange;
            label52.ForeColor = Color.White;
            label53.ForeColor = Color.White;
            string dbUrl = "SELECT COUNT(1) AS num FROM draft_box";
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, dbUrl.ToString(), null);
            string jo = sqlitehelper.ToJson(dt, "data");
            JObject jo1 = common.HttpUtils.str_to_json(jo);
            pageDraftNum = (int)jo1["data"][0]["num"];
            //计算页码
            if ((int)jo1["data"][0]["num"] % 5 == 0)
            {
                pageDraftNum = (int)jo1["data"][0]["num"] / 5;
            }
            else
            {
                pageDraftNum = (int)jo1["data"][0]["num"] / 5 + 1;
            }
            Console.WriteLine("pageDraftNum---" + pageDraftNum);
            showDraftBox();
        }

        /// <summary>
        /// Draws one page of drafts. The LEFT JOIN adds the lesson's sound, picture, title and
        /// sentence count from voa. Each row is then turned into JSON through ToJson so it can be
        /// read by column name.
        /// </summary>
        private void showDraftBox()
        {
            //根据pageDraftNow查询每页的文件

            string selSql = "SELECT draft_box.id,draft_box.voa_id, draft_box.file, draft_box.num, draft_box.start, draft_box.time , voa.sound, voa.pic, voa.titleCn, voa.sentenceNum FROM draft_box LEFT JOIN voa ON draft_box.voa_id = voa.voaId LIMIT ";

            // pageDraftNow is 1-based, so LIMIT offset,count skips the earlier pages. For example,
            // page 2 gives "LIMIT 5,5", which is rows 6 to 10.
            selSql = selSql + ((pageDraftNow - 1) * 5) + ",5";

            Console.WriteLine(selSql);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selSql, null);

            string json = sqlitehelper.ToJson(dt, "data");
            JObject jo = common.HttpUtils.str_to_json(json);
            Console.WriteLine(jo);

            //清除原有TableLayoutPanel内的内容
            tableLayoutPanel3.Controls.Clear();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = ((Object)jo["data"][i]["id"]).ToString();
                string voaID = ((Object)jo["data"][i]["voa_id"]).ToString();
                string file = ((Object)jo["data"][i]["file"]).ToString();
                string num = ((Object)jo["data"][i]["num"]).ToString();
                string start = ((Object)jo["data"][i]["start"]).ToString();
                string saveTime = ((Object)jo["data"][i]["time"]).ToString();
                string sound = ((Object)jo["data"][i]["sound"]).ToString();
                string pic = ((Object)jo["data"][i]["pic"]).ToString();
                string titleCn = ((Object)jo["data"][i]["titleCn"]).ToString();
                string sentenceNum = ((Object)jo["data"][i]["sentenceNum"]).ToString();



                //生成label
                Label label = new Label();
                label.MouseEnter += new System.EventHandler(this.Mouseenter);
                label.MouseLeave += new System.EventHandler(this.Mouseleave);
                label.Size = new Size(500, 100);
                label.BackColor = Color.White;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Font = new Font("楷体", 14);
                // Progress shows the number of recorded cue times over the lesson's sentence
                // count.
                label.Text = titleCn + "\r\n进度：" + num + "/" + sentenceNum + "\r\n时间：" + saveTime;
                label.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    // The replay names recordings with this.i, starting at 1 for the first cue
                    // time. It is reset here so each opened draft starts from its first file.
                    this.i = 1;
                    panel4.Hide();
                    Console.WriteLine("草稿箱--");
                    panel13.Hide();
                    panel11.Hide();
                    panel10.Hide();
                    panel9.Hide();
                    panel7.Hide();
                    panel8.Hide();
                    pictureBox18_Click_1(null, null);
                    panel1.Show();
                    dubID = voaID;
                    // The stored start string becomes the list of cue times to match. If it is
                    // empty, Split returns one empty item and double.Parse throws.
                    doubleDraftBoxList = new List<double>(Array.ConvertAll<string, double>(start.Split(','), (s) => double.Parse(s)));
                    draftBoxFile = file;
                    //先打开声音
                    axWindowsMediaPlayer2.Ctlcontrols.pause();
                    // The lesson's sound track plays in player2, and its position drives the
                    // replay. player1 shows the video muted, so only this track and the recordings
                    // are heard.
                    axWindowsMediaPlayer2.URL = "http://static.quabetix.cn/sounds/voa" + sound;
                    //播放音频
                    axWindowsMediaPlayer2.Ctlcontrols.play();
                    //播放视频
                    string voa = voaID.Substring(0, 3);
                    axWindowsMediaPlayer1.URL =
                            "http://static.quabetix.cn/video/voa/" + voa + "/" + voaID + ".mp4";
                    axWindowsMediaPlayer1.settings.mute = true;
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                    Console.WriteLine("path---" + path);
                    // An earlier preview or draft replay stops first; this one ticks on the
                    // form's thread, as playDraftBoxAudio drives the players and the counter i.
                    if (timePlay != null)
                    {
                        timePlay.Close();
                    }
                    // The new timer is kept in timePlay so the next draft click can close it. Its
                    // Elapsed handler is playDraftBoxAudio.
                    time = new System.Timers.Timer();
                    timePlay = time;
                    time.SynchronizingObject = this;
                    time.Start();
                    time.Interval = 100;
                    time.Elapsed += new System.Timers.ElapsedEventHandler(playDraftBoxAudio);
                    time.AutoReset = true;
                    time.Enabled = true;
                });
                PictureBox pictureBox1 = new PictureBox();
                pictureBox1.Anchor = AnchorStyles.None;
                pictureBox1.BackColor = Color.Transparent;
                pictureBox1.Size = new Size(150, 100);
                pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox1.TabStop = false;
                pictureBox1.Load(pic);
                PictureBox pictureBox2 = new PictureBox();
                pictureBox2.Anchor = AnchorStyles.None;
                pictureBox2.BackColor = Color.Transparent;
                pictureBox2.Size = new Size(35, 35);
                pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox2.TabStop = false;
                pictureBox2.Image = Image.FromFile(Application.StartupPath + @"/image/del2.png");
                pictureBox2.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    DialogResult dr = MessageBox.Show("是否确认要删除？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.OK)
                    {
                        Console.WriteLine("删除草稿箱");
                        // Deleting removes the row and then the whole save folder with its
                        // recordings. Directory.Delete with recursion throws if the folder is
                        // already gone. The same page is then drawn again.
                        string selSql1 = "DELETE from draft_box WHERE id=" + id;
                        sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, selSql1, null);
                        Console.WriteLine("path---" + path + @"\save\" + file);
                        string delPath = path + @"\save\" + file;
                        Directory.Delete(delPath, true);
                        showDraftBox();
                    }
                    else
                    {
                        Console.WriteLine("取消删除！");
                    }
                });
                //不然计算位置
                tableLayoutPanel3.Controls.Add(pictureBox1, 0, i);
                tableLayoutPanel3.Controls.Add(label, 1, i);
                tableLayoutPanel3.Controls.Add(pictureBox2, 2, i);
            }
        }

        /// <summary>
        /// Moves to the previous page of whichever tab butFlag names, and stops at page 1 with a
        /// message.
        /// </summary>
        private void label66_Click(object sender, EventArgs e)
        {
            //上一页 pageDraftNow
            if (butFlag == "草稿箱")
            {
                if (pageDraftNow == 1)
                {
                    MessageBox.Show("已经是第一页了");
                }
                else
                {
                    pageDraftNow--;
                    showDraftBox();
                }
            }
            else if (butFlag == "已发布")
            {
                if (myVideoPageNow == 1)
                {
                    MessageBox.Show("已经是第一页了");
                }
                else
                {
                    myVideoPageNow--;
                    showMyVideo();
                }
            }
            else if (butFlag == "已下载")
            {
                if (downloadPageNow == 1)
                {
                    MessageBox.Show("已经是第一页了");
                }
                else
                {
                    downloadPageNow--;
                    showDownload();
                }
            }
            else
            {
                Console.WriteLine("待定");
            }

        }

        /// <summary>
        /// Moves to the next page of the tab named by butFlag, and stops once the current page
        /// reaches the page total. With a total of 0, it refuses at once.
        /// </summary>
        private void label50_Click(object sender, EventArgs e)
        {
            //下一页
            if (butFlag == "草稿箱")
            {
                if (pageDraftNow >= pageDraftNum)
                {
                    MessageBox.Show("已经是最后一页了！");
                }
                else
                {
                    pageDraftNow++;
                    showDraftBox();
                }
            }
            else if (butFlag == "已发布")
            {
                if (myVideoPageNow >= myVideoPage)
                {
                    MessageBox.Show("已经是最后一页了！");
                }
                else
                {
                    myVideoPageNow++;
                    showMyVideo();
                }
            }
            else if (butFlag == "已下载")
            {
                if (downloadPageNow >= downloadPage)
                {
                    MessageBox.Show("已经是最后一页了！");
                }
                else
                {
                    downloadPageNow++;
                    showDownload();
                }
            }
            else
            {
                Console.WriteLine("待定");
            }

        }

        /// <summary>
        /// Switches to the downloaded tab. It counts the voa rows with download=1 and sets
        /// downloadPage to that count divided by 5, rounded up. For example, 11 lessons give 3
        /// pages. downloadPageNow is kept as it was.
        /// </summary>
        private void label53_Click(object sender, EventArgs e)
        {
            butFlag = "已下载";
            label51.ForeColor = Color.White;
            label52.ForeColor = Color.White;
            label53.ForeColor = Color.Orange;
            string dbUrl = "SELECT COUNT(1) AS num FROM voa WHERE download=1";
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, dbUrl.ToString(), null);
            string jo = sqlitehelper.ToJson(dt, "data");
            JObject jo1 = common.HttpUtils.str_to_json(jo);
            downloadPage = (int)jo1["data"][0]["num"];
            //计算页码
            if ((int)jo1["data"][0]["num"] % 5 == 0)
            {
                downloadPage = (int)jo1["data"][0]["num"] / 5;
            }
            else
            {
                downloadPage = (int)jo1["data"][0]["num"] / 5 + 1;
            }
            Console.WriteLine("downloadPage---" + downloadPage);
            showDownload();
        }

        private void showDownload()
        {
            // Uses the same 1-based LIMIT paging as the drafts. For example, downloadPageNow 3
            // gives "LIMIT 10,5".
            string dbUrl = "SELECT * FROM voa WHERE download=1 LIMIT " + ((downloadPageNow - 1) * 5).ToString() + ",5";
            Console.WriteLine(dbUrl);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, dbUrl.ToString(), null);
            string json = sqlitehelper.ToJson(dt, "data");
            JObject jo = common.HttpUtils.str_to_json(json);
            Console.WriteLine(jo);
            //清除原有TableLayoutPanel内的内容
            tableLayoutPanel3.Controls.Clear();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string voaID = ((Object)jo["data"][i]["voaId"]).ToString();
                string createTime = ((Object)jo["data"][i]["createTime"]).ToString();
                string sound = ((Object)jo["data"][i]["sound"]).ToString();
                string pic = ((Object)jo["data"][i]["pic"]).ToString();
                string title = ((Object)jo["data"][i]["title"]).ToString();
                string titleCn = ((Object)jo["data"][i]["titleCn"]).ToString();
                string sentenceNum = ((Object)jo["data"][i]["sentenceNum"]).ToString();
                string descCn = ((Object)jo["data"][i]["descCn"]).ToString();

                //生成label
                Label label = new Label();
                label.MouseEnter += new System.EventHandler(this.Mouseenter);
                label.MouseLeave += new System.EventHandler(this.Mouseleave);
                label.Size = new Size(500, 100);
                label.BackColor = Color.White;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Font = new Font("楷体", 14);
                label.Text = title + "\r\n" + titleCn +"\r\n" + createTime;
                label.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    Console.WriteLine("点击已下载课程");
                    dubID = voaID;
                    panel4.Hide();
                    panel13.Hide();
                    panel11.Hide();
                    panel10.Hide();
                    panel9.Hide();
                    panel7.Hide();
                    panel8.Hide();
                    pictureBox18_Click_1(null, null);
                    panel1.Show();
                    label8.Text = descCn;
                    string voa = voaID.Substring(0, 3);
                    // A downloaded lesson plays from the local save\<voaId>.mp4 file with sound
                    // on. The description goes into label8.
                    string path1 = path + @"\save\" + voaID + ".mp4";
                    axWindowsMediaPlayer1.URL = path1;
                    axWindowsMediaPlayer1.settings.mute = false;

                    // A sentenceNum of 0 means the lesson's sentences are not stored locally, so
                    // getSentence fetches them for this voaId.
                    if (int.Parse(sentenceNum) == 0)
                    {
                        getSentence(voaID);
                    }
                });
                PictureBox pictureBox1 = new PictureBox();
                pictureBox1.Anchor = AnchorStyles.None;
                pictureBox1.BackColor = Color.Transparent;
                pictureBox1.Size = new Size(150, 100);
                pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox1.TabStop = false;
                pictureBox1.Load(pic);
                PictureBox pictureBox2 = new PictureBox();
                pictureBox2.Anchor = AnchorStyles.None;
                pictureBox2.BackColor = Color.Transparent;
                pictureBox2.Size = new Size(35, 35);
                pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBox2.TabStop = false;
                pictureBox2.Image = Image.FromFile(Application.StartupPath + @"/image/del2.png");
                pictureBox2.Click += new System.EventHandler((object sender1, EventArgs e1) =>
                {
                    DialogResult dr = MessageBox.Show("是否确认要删除？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.OK)
                    {
                        Console.WriteLine("删除草稿箱");
                        // Removing a download clears its flag in voa and deletes the local mp4.
                        // File.Delete does not throw if the file is already gone, and the page is
                        // then drawn again.
                        string selSql1 = "update voa set download=0 where voaId=" + voaID;
                        sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, selSql1, null);
                        string spath = path + @"\save\" + voaID + ".mp4";
                        Console.WriteLine("spath---" + spath);
                        File.Delete(spath);
                        showDownload();
                    }
                    else
                    {
                        Console.WriteLine("取消删除！");
                    }
                });
                //不然计算位置
                tableLayoutPanel3.Controls.Add(pictureBox1, 0, i);
                tableLayoutPanel3.Controls.Add(label, 1, i);
                tableLayoutPanel3.Controls.Add(pictureBox2, 2, i);
            }

        }

        /// <summary>
        /// Timer tick for replaying a draft. It reads player2's position, rounded to tenths. If
        /// that value is one of the saved cue times, it pauses player3, loads the recording for cue
        /// i, and plays it. For example, with cues {1.5, 4.2}, a position of 1.53 becomes 1.5 and
        /// plays &lt;dubID&gt;_1_1.wav, then 4.2 plays &lt;dubID&gt;_2_1.wav.
        /// </summary>
        private void playDraftBoxAudio(object sender, EventArgs e)
        {
            try
            {
                double totalLength = axWindowsMediaPlayer2.currentMedia.duration;
                double currTime = axWindowsMediaPlayer2.Ctlcontrols.currentPosition;
                // Formatting with "0.0" and parsing back rounds the position to one decimal, so it
                // can equal the saved cue values exactly. For example, 12.347 becomes 12.3.
                double currentTime = double.Parse(Convert.ToDouble(currTime).ToString("0.0"));
                if (currentTime < totalLength)
                {
                    //播放中    
                    if (doubleDraftBoxList.Contains(currentTime))
                    {
                        axWindowsMediaPlayer3.Ctlcontrols.pause();
                        //播放文件
                        string url1 = path + @"\save\" + draftBoxFile + @"\" + dubID + "_" + i.ToString() + "_1.wav";
                        Console.WriteLine("url---" + url1);
                        axWindowsMediaPlayer3.URL = url1;
                        axWindowsMediaPlayer3.Ctlcontrols.play();
                        i++;
                    }
                }
                else
                {
                    //播放完毕
                    i = 1;
                    ((System.Timers.Timer)sender).Close();
                    ((System.Timers.Timer)sender).Dispose();
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1);
            }
        }
    }
}
