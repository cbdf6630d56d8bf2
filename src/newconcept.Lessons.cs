/*
 * Lists the lessons of a series from the local SQLite table voa in pages of five, each row a
 * thumbnail picture in column 0 and a clickable label with the Chinese and English titles in
 * column 1 of tableLayoutPanel1. Clicking a lesson plays its video through showVideo, stores its
 * id in dubID, reads its sentenceNum and sound, calls getSentence when sentenceNum is zero, and
 * shows label93 only when no saved mp4 exists. countPages stores the page total in the shared page
 * field and draws the first five rows; label3_Click and label6_Click then move the shared pageNow
 * and redraw through showLessonByPage, so countPages must run before paging. Other handlers cover
 * login and logout, marking a lesson collected, window dragging, and switching between the video,
 * study and comment views.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AxWMPLib;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SQLite;
using System.Diagnostics;
using NewConcept.common;
using AutoUpdaterDotNET;
using System.Threading;

namespace NewConcept
{
    public partial class newconcept : Form
    {
        /// <summary>
        /// Gets the page count by rounding rows over five upward and stores it in page, e.g. 12
        /// rows give 12 / 5 + 1 = 3 and 10 rows give 2; an empty series gives page 0 and draws
        /// nothing.
        /// </summary>
        public void countPages(int series)
        {
            string selText = "SELECT * FROM voa WHERE series=" + series;
            Console.WriteLine("query---" + selText);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText);
            Console.WriteLine("dt.Rows.Count---" + dt.Rows.Count);
            Console.WriteLine("dt.Rows.Count % 5----" + dt.Rows.Count % 5);
            if (dt.Rows.Count % 5 == 0)
            {
                page = dt.Rows.Count / 5;
            }
            else
            {
                page = dt.Rows.Count / 5 + 1;
            }

            Console.WriteLine("page----" + page);
            // The DataTable is turned into JSON under the key "data" and parsed back, so every
            // field is read as jo["data"][i][name], with i following the row order of dt.
            string json = sqlitehelper.ToJson(dt, "data");
            JObject jo = HttpUtils.str_to_json(json);
            Console.WriteLine("jo---" + jo);
            // Removes the previous page's picture and label pairs before new ones are added at the
            // same cells.
            tableLayoutPanel1.Controls.Clear();
            // The loop builds at most five rows, as many as the series holds, taken from its first
            // rows, which is page 1.
            for (int i = 0; i < 5 && i < dt.Rows.Count; i++)
            {
                string picUrl = jo["data"][i]["pic"].ToString();

                string title = jo["data"][i]["title"].ToString();
                string titleCn = jo["data"][i]["titleCn"].ToString();
                string readCount = jo["data"][i]["readCount"].ToString();
                string voaID = jo["data"][i]["voaId"].ToString();
                string descCn = jo["data"][i]["descCn"].ToString();

                Label label = new Label();
                label.MouseEnter += Mouseenter;
                label.MouseLeave += Mouseleave;
                label.Size = new Size(500, 100);
                label.BackColor = Color.White;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Font = new Font("楷体", 14F);
                // The row index 0 to 4 is kept in Name as text; the click handler parses it back
                // to apply the trial limit.
                label.Name = i.ToString();
                label.Text = titleCn + "\r\n\r\n" + title;
                // voaID, descCn and label are declared inside the loop body, so each lambda
                // captures its own row's values rather than the last row's.
                label.Click += (sender, e) =>
                {
                    Console.WriteLine("点击课程");
                    // With vipstatus "0", rows 0, 1 and 2 open normally; the fourth row has Name
                    // "3", and since 3 > 2 it shows the recharge prompt instead.
                    if (login.vipstatus == "0" && int.Parse(label.Name) > 2)
                    {
                        DialogResult dr = MessageBox.Show("体验结束，请充值VIP", "提示", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question);
                        if (dr == DialogResult.OK) //如果点击“确定”按钮
                        {
                            // Passing a URL to Process.Start hands it to the shell, which opens it
                            // in the default browser.
                            Process.Start("http://vip.quabetix.cn/");
                        }
                        else //如果点击“取消”按钮
                        {
                            Console.WriteLine("取消充值！");
                        }
                    }
                    else
                    {
                        label91.Hide();
                        // dubID is set before the saved-file check below, and DownLoad_Video names
                        // its output file from dubID, so both act on this lesson.
                        dubID = voaID;
                        // showVideo first resets all panels and players, then shows panel1 and
                        // loads this lesson's video.
                        showVideo(voaID, descCn);

                        string selText2 = "SELECT sentenceNum,sound from voa where voaId=@voaId";
                        // The query is expected to return at least one row for voaID; only the
                        // first row's sentenceNum and sound are read.
                        DataTable dt2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText2,
                            new SQLiteParameter[] { new SQLiteParameter("@voaId", voaID) });
                        string json2 = sqlitehelper.ToJson(dt2, "data");
                        Console.WriteLine("selText---" + json2);
                        JObject jo2 = HttpUtils.str_to_json(json2);
                        string sentenceNum = jo2["data"][0]["sentenceNum"].ToString();
                        // sound is a form field, so this value stays set until another lesson is
                        // clicked.
                        sound = jo2["data"][0]["sound"].ToString();

                        // A sentenceNum of zero triggers getSentence for this lesson; any other
                        // count skips the call.
                        if (int.Parse(sentenceNum) == 0)
                        {
                            Console.WriteLine("下载句子数据");
                            getSentence(voaID);
                        }

                        // Same folder and name pattern that DownLoad_Video writes to, e.g. an id
                        // such as 313001 maps to path\save\313001.mp4.
                        string path3 = path + "\\save\\" + dubID + ".mp4";

                        if (File.Exists(path3)) //如果保存文件夹下视频已存在

                        {
                            Console.WriteLine("已下载");
                            label93.Hide();
                        }
                        else label93.Show();
                    }
                };

                PictureBox pictureBox1 = new PictureBox();
                pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
                pictureBox1.BackColor = System.Drawing.Color.Transparent;
                pictureBox1.Size = new System.Drawing.Size(150, 100);
                pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                pictureBox1.TabStop = false;
                // PictureBox.Load fetches the image synchronously, so each thumbnail is downloaded
                // before the loop continues, and a failing URL throws out of the method.
                pictureBox1.Load(picUrl);
                tableLayoutPanel1.Controls.Add(pictureBox1, 0, i);

                tableLayoutPanel1.Controls.Add(label, 1, i);

            }

            // countPages does not change pageNow, so this shows whatever pageNow currently holds
            // over the new total.
            label4.Text = pageNow + "/" + page;
        }


        /// <summary>
        /// Draws one page using SQLite's LIMIT offset, count form: pageNow 3 gives offset (3 - 1) *
        /// 5 = 10, so rows 11 to 15 of the series. The parameter pageNow hides the field of the
        /// same name, and page is not recomputed here, so it relies on countPages having run for
        /// the same series.
        /// </summary>
        public void showLessonByPage(int pageNow, int series)
        {

            int offset;

            offset = (pageNow - 1) * 5;

            string selText = "SELECT * FROM voa WHERE series = " + series + " LIMIT " + offset + ", 5";
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText);
            string json = sqlitehelper.ToJson(dt, "data");

            JObject jo = HttpUtils.str_to_json(json);

            Console.WriteLine("jo---" + jo);
            tableLayoutPanel1.Controls.Clear();

            // i holds the row count, so a last page may draw fewer than five rows, e.g. page 3 of
            // a 12-row series draws 2.
            for (int i = dt.Rows.Count, j = 0; j < i; j++)
            {
                string picUrl = jo["data"][j]["pic"].ToString();

                string title = jo["data"][j]["title"].ToString();
                string titleCn = jo["data"][j]["titleCn"].ToString();
                string readCount = jo["data"][j]["readCount"].ToString();
                string voaID = jo["data"][j]["voaId"].ToString();
                string descCn = jo["data"][j]["descCn"].ToString();

                Label label = new Label();
                label.MouseEnter += Mouseenter;
                label.MouseLeave += Mouseleave;
                label.Size = new Size(500, 100);
                label.BackColor = Color.White;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Font = new Font("楷体", 14F);
                label.Text = titleCn + "\r\n\r\n" + title;
                // Unlike the handler in countPages, this one has no VIP check, does not hide
                // label91, and sets dubID after showVideo instead of before.
                label.Click += (sender, e) =>
                {
                    Console.WriteLine("hereclick");
                    showVideo(voaID, descCn);

                    dubID = voaID;

                    string selText2 = "SELECT sentenceNum,sound from voa where voaId=@voaId";
                    DataTable dt2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText2,
                        new SQLiteParameter[] { new SQLiteParameter("@voaId", voaID) });
                    string json2 = sqlitehelper.ToJson(dt2, "data");
                    Console.WriteLine("selText---" + json2);
                    JObject jo2 = HttpUtils.str_to_json(json2);
                    string sentenceNum = jo2["data"][0]["sentenceNum"].ToString();
                    sound = jo2["data"][0]["sound"].ToString();

                    if (int.Parse(sentenceNum) == 0)
                    {
                        Console.WriteLine("下载句子数据");
                        getSentence(voaID);
                    }

                    string path3 = path + "\\save\\" + dubID + ".mp4";

                    if (File.Exists(path3)) //如果保存文件夹下视频已存在

                    {
                        Console.WriteLine("已下载");
                        label93.Hide();
                    }
                    else label93.Show();
                };

                PictureBox pictureBox1 = new PictureBox();
                pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
                pictureBox1.BackColor = System.Drawing.Color.Transparent;
                pictureBox1.Size = new System.Drawing.Size(150, 100);
                pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                pictureBox1.TabStop = false;
                pictureBox1.Load(picUrl);
                tableLayoutPanel1.Controls.Add(pictureBox1, 0, j);

                tableLayoutPanel1.Controls.Add(label, 1, j);

            }
            label4.Text = pageNow + "/" + page;
        }


        /// <summary>
        /// Runs the query text in the StringBuilder, works out a page count into the local num the
        /// same way countPages does, and builds a label and picture box from the first row; an
        /// empty result makes jo["data"][0] fail.
        /// </summary>
        public void showLesson(int page_now, StringBuilder query)
        {
            Console.WriteLine("page_now---" + page_now);
            Console.WriteLine("query---" + query);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, query.ToString());

            Console.WriteLine("dt.Rows.Count---" + dt.Rows.Count);

            Console.WriteLine("dt.Rows.Count % 5----" + dt.Rows.Count % 5);
            int num;
            if (dt.Rows.Count % 5 == 0)
            {
                num = dt.Rows.Count / 5;
            }
            else
            {
                num = dt.Rows.Count / 5 + 1;
            }

            Console.WriteLine("page----" + num);

            string json = sqlitehelper.ToJson(dt, "data");

            JObject jo = HttpUtils.str_to_json(json);

            Console.WriteLine("jo---" + jo);


            string picUrl = jo["data"][0]["pic"].ToString();

            string title = jo["data"][0]["title"].ToString();
            string titleCn = jo["data"][0]["titleCn"].ToString();
            string readCount = jo["data"][0]["readCount"].ToString();


            var label = new Label();
            label.MouseEnter += Mouseenter;
            label.MouseLeave += Mouseleave;
            label.AutoSize = true;
            label.BackColor = System.Drawing.Color.White;
            label.Height = 254;
            label.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            label.Dock = System.Windows.Forms.DockStyle.Fill;
            label.Font = new System.Drawing.Font("楷体", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));

            label.Text = jo["data"][0]["voaId"].ToString();

            PictureBox pictureBox1 = new PictureBox();
            pictureBox1.Load(picUrl);


        }

        /// <summary>
        /// Resets the view through pictureBox18_Click_1 with null arguments, then shows panel1 and
        /// puts the lesson's description in label8.
        /// </summary>
        void showVideo(string voaID, string descCn)
        {
            pictureBox18_Click_1(null, null);
            panel1.Show();
            Console.WriteLine(voaID);

            //获取后台介绍
            label8.Text = descCn;

            // The video folder is the first three characters of the id, e.g. 313001 is looked up
            // under 313/313001.mp4; an id shorter than three characters makes Substring throw.
            string voaID3 = voaID.Substring(0, 3);
            axWindowsMediaPlayer1.URL = "http://static.quabetix.cn/video/voa/" + voaID3 + "/" + voaID + ".mp4";

        }

        /// <summary>
        /// Downloads url into path\save\ under the name dubID.mp4, so dubID must be set to the
        /// lesson first; FileMode.Create overwrites an earlier copy.
        /// </summary>
        void DownLoad_Video(string url)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            request = WebRequest.Create(url) as HttpWebRequest;
            request.Timeout = 5000;
            // GetResponse throws a WebException on an error status or after the 5000 ms timeout,
            // in which case no file is created.
            response = request.GetResponse() as HttpWebResponse;

            // This local path hides the form field and starts from its value.
            string path = this.path;
            path = path + "\\save\\";

            Console.WriteLine(dubID);
            string filename = path + "\\" + dubID + ".mp4";

            var streamWeb = response.GetResponseStream();
            var streamLocal = new FileStream(filename, FileMode.Create);
            var buffer = new byte[1024];
            // Copies in 1024-byte chunks until Read returns 0, which marks the end of the response
            // body.
            int size = streamWeb.Read(buffer, 0, buffer.Length);
            while (size > 0)
            {
                streamLocal.Write(buffer, 0, size);
                size = streamWeb.Read(buffer, 0, buffer.Length);
            }
            streamWeb.Close();
            streamWeb.Dispose();
            streamLocal.Close();
            streamLocal.Dispose();
            response.Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();

        }

        private void button4_Click(object sender, EventArgs e)
        {
            Process.Start("http://class.quabetix.cn/");
        }

        /// <summary>
        /// Only when login.status is "success", marks the lesson in voa_id2 as collected;
        /// is_collect "0" is updated to 1 and the affected row count decides the message, any other
        /// value reports it as already collected.
        /// </summary>
        private void label10_Click(object sender, EventArgs e)
        {
            if (login.status.Equals("success"))
            {
                List<string> updateSQL = new List<string>();
                string query = "select is_collect from voa where voaId=@voaId";
                DataTable dt =
                    sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, query,
                        new SQLiteParameter[] { new SQLiteParameter("@voaId", voa_id2) });

                //确定已选中的课程，并将其的is_collect字段置为1
                int result = 0;
                // Assumes voa_id2 matches a row; the first column of the first row is is_collect
                // from the query above.
                if (dt.Rows[0][0].ToString() == "0")
                {
                    string query2 = "update voa set is_collect=1 where voaId=@voaId";
                    result = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, query2,
                        new SQLiteParameter[] { new SQLiteParameter("@voaId", voa_id2) });
                    if (result > 0)
                    {
                        MessageBox.Show("收藏成功！", "系统提示");
                    }
                    else
                    {
                        MessageBox.Show("收藏失败！", "系统提示");
                    }
                }
                else
                {
                    MessageBox.Show("您已收藏过该课程", "系统提示");
                }
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The button text decides the action: "登录" opens the login dialog, any other text logs
        /// out.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            if (button9.Text == "登录")
            {
                login lo = new login();
                lo.ShowDialog();
                if (lo.DialogResult == DialogResult.OK)
                {
                    logininfo = lo.login_info;
                    if (logininfo == "")
                    {
                        Console.Write("没有传过来值");
                    }
                    else
                    {
                        // login_info holds eight backslash-separated fields: avatar URL, name,
                        // vip, points, time, sign, uid and expire time, in that order; fewer than
                        // eight parts makes the indexing throw.
                        url = logininfo.Split('\\')[0];
                        name = logininfo.Split('\\')[1];
                        vip = logininfo.Split('\\')[2];
                        jiFen = logininfo.Split('\\')[3];
                        string time = logininfo.Split('\\')[4];
                        string sign = logininfo.Split('\\')[5];
                        uid = logininfo.Split('\\')[6];
                        expiretime = logininfo.Split('\\')[7];

                        // Both branches load the avatar the same way; the vip branch also logs
                        // path_url.
                        if (vip.Equals("1"))
                        {
                            // A failed avatar load is caught and the login still completes.
                            try
                            {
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

                        label20.Visible = true;
                        label20.Text = name;

                        button9.Text = "退出登录";
                    }
                }
            }
            else
            {
                // Logout restores the default avatar from path_default and resets the static login
                // fields, so other code that reads login.status or login.vipstatus sees a
                // logged-out user.
                label20.Text = "";
                pictureBox2.Image = Image.FromFile(path_default); //显示默认图片
                button9.Text = "登录";

                //删除数据库中的用户信息
                login.status = "failed"; //登录标志置为failed
                login.vipstatus = "0";
                login.uid = "";
                login.username = "";
                // Deletes every row of userLogin, so no stored login remains in the database.
                string query = "DELETE  from   userLogin";
                sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, query);
            }
        }

        private void label46_Click(object sender, EventArgs e)
        {
        }

        private void label92_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void label1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Records where inside panel12 the mouse was pressed, which is the anchor for dragging the
        /// window.
        /// </summary>
        private void panel12_MouseDown(object sender, MouseEventArgs e)
        {
            IsDrag = true;
            enterX = e.Location.X;
            enterY = e.Location.Y;
        }

        private void panel12_MouseMove(object sender, MouseEventArgs e)
        {
            // panel12 moves with the form, so the mouse position relative to it drifts only by the
            // latest movement: pressed at (40, 10) and moved to (45, 12), the form shifts 5 right
            // and 2 down.
            if (IsDrag)
            {
                this.Left = this.Left + (e.Location.X - enterX);
                this.Top = this.Top + (e.Location.Y - enterY);
            }
        }

        private void panel12_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the flag stops MouseMove from moving the window once the button is
            // released.
            IsDrag = false;
            enterX = 0;
            enterY = 0;
        }

        /// <summary>
        /// These four hover handlers show a hand cursor over label92 and label1 and restore the
        /// default on leave.
        /// </summary>
        private void label92_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void label92_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        private void label1_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void label1_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        private void label2_Click(object sender, EventArgs e)
        {
        }

        private void label3_Click(object sender, EventArgs e)
        {
            // Page numbers start at 1, so the first page stops going back.
            if (pageNow == 1)
            {
                MessageBox.Show("已经是第一页了");
            }
            else
            {
                pageNow--;
                showLessonByPage(pageNow, series);
            }
        }

        private void label6_Click(object sender, EventArgs e)
        {
            // Compares with page as last set by countPages; otherwise pageNow is incremented and
            // the next five rows are drawn.
            if (pageNow == page)
            {
                MessageBox.Show("已经是最后一页了");
            }
            else
            {
                pageNow++;
                showLessonByPage(pageNow, series);
            }
        }


        /// <summary>
        /// Returns to the starting state: hides the video, study and comment panels, resets the
        /// dubbing labels' text, image and tag, unmutes and stops all three players, and marks
        /// label10 orange as the selected tab. showVideo calls it with null arguments, so it must
        /// not use sender or e.
        /// </summary>
        private void pictureBox18_Click_1(object sender, EventArgs e)
        {
            panel1.Hide();
            panel3.Hide();
            panel4.Hide();
            label16.Hide();
            label11.Hide();
            label12.Hide();
            label17.Hide();
            label18.Hide();
            panel17.Hide();

            //将原音配音恢复初始设置

            label17.Text = "听原音";
            label13.Text = "开始配音";

            label13.Image = null;
            label13.Tag = null;

            axWindowsMediaPlayer1.settings.mute = false;
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer2.Ctlcontrols.stop();
            axWindowsMediaPlayer3.Ctlcontrols.stop();

            label10.ForeColor = Color.Orange;
            label9.ForeColor = Color.White;
            label7.ForeColor = Color.White;
            label61.ForeColor = Color.White;
            label132.ForeColor = Color.White;
        }


        /// <summary>
        /// Selects the label10 tab, resumes the first player unmuted, hides the study and comment
        /// panels and clears the comment list through doClear.
        /// </summary>
        private void label10_Click_1(object sender, EventArgs e)
        {
            label10.ForeColor = Color.Orange;
            label9.ForeColor = Color.White;
            label7.ForeColor = Color.White;
            label61.ForeColor = Color.White;
            label132.ForeColor = Color.White;

            axWindowsMediaPlayer1.Ctlcontrols.play();
            axWindowsMediaPlayer1.settings.mute = false;
            panel4.Hide();
            panel17.Hide();
            label17.Hide();
            doClear();
        }



        /// <summary>
        /// Selects the label9 tab, shows panel4 with its sub-panels hidden, pauses all three
        /// players, and reloads the ranking from its first page by resetting pageNumber to 1 before
        /// fillingRankData.
        /// </summary>
        private void label9_Click(object sender, EventArgs e)
        {

            label10.ForeColor = Color.White;
            label9.ForeColor = Color.Orange;
            label7.ForeColor = Color.White;
            label61.ForeColor = Color.White;
            label132.ForeColor = Color.White;

            panel4.Show();
            panel5.Hide();
            panel17.Hide();
            panel24.Hide();
            panel25.Hide();

            axWindowsMediaPlayer1.Ctlcontrols.pause(); //如果从评论到学习界面，视频暂停播放
            axWindowsMediaPlayer2.Ctlcontrols.pause();
            axWindowsMediaPlayer3.Ctlcontrols.pause();

            pageNumber = 1;
            fillingRankData();
        }


        /// <summary>
        /// Disposes timer1 and empties both listComment and the controls in panel18, so the comment
        /// list starts from nothing when shown again.
        /// </summary>
        public void doClear()
        {
            timer1.Dispose();
            listComment.Clear();
            panel18.Controls.Clear();
        }


    }
}
