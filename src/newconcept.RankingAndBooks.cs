/*
 * Runs several screens of the main form. One is a paged list of saved words, read ten at a time
 * from the local SQLite table `newword`. Another is a ranking view for today, this week or this
 * month, filled from a remote JSON service. Others download a video, post scrolling comments,
 * record likes locally and pick a book series. Word paging shares `newWordPage` and
 * `newWordPageNow`, ranking paging shares `startRank`, `typeRank`, `result` and `strSign_Ranking`,
 * and both lists write `fillCount`. `fillingHead` must run before `filling`, because it computes
 * and stores the sign that `filling` sends.
 */
using AxWMPLib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace NewConcept
{
    /// <summary>
    /// 首页
    /// </summary>
    public partial class newconcept : Form
    {
        /// <summary>
        /// 第二级菜单下标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label47_Click(object sender, EventArgs e)
        {
            this.panel13.Show();
            this.panel15.Show();
            this.panel16.Hide();

            // The count travels DataTable → JSON string → JObject before it is read, the same path
            // showNewWord uses for its rows.
            string num_sql = "SELECT COUNT(1) AS num FROM newword";
            System.Console.WriteLine(num_sql);
            DataTable num_dtable = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, num_sql, null);
            string json_num = sqlitehelper.ToJson(num_dtable, "data");
            JObject jo_num = NewConcept.common.HttpUtils.str_to_json(json_num);
            int num = (int)jo_num["data"][0]["num"];
            System.Console.WriteLine("num---" + num.ToString());
            // Page count is the ceiling of num/10: 23 words give 23/10 = 2 plus 1 for the
            // remainder, so 3 pages; 20 words give exactly 2; 0 words give 0 pages.
            if (num % 10 != 0)
            {
                this.newWordPage = num / 10 + 1;
            }
            else
            {
                this.newWordPage = num / 10;
            }
            System.Console.WriteLine("newWordPage---" + newWordPage.ToString());
            // label102 is the next-page control handled by label102_Click; this handler only ever
            // shows it, and only when there is more than one page.
            if (this.newWordPage > 1)
            {
                this.label102.Show();
            }
            // newWordPageNow is not reset here, so reopening the list shows whatever page was last
            // viewed.
            showNewWord();
        }

        private void label99_Click(object sender, EventArgs e)
        {

            // Hides the two panels that label47_Click and label84_Click show; panel16 is left as
            // it is.
            this.panel13.Hide();
            this.panel15.Hide();
        }

        /// <summary>
        /// Rebuilds tableLayoutPanel5 with the ten rows of page newWordPageNow (1-based). Each row
        /// adds three cells in order: the numbered word, which deletes itself on click; the decoded
        /// pronunciation; and a translation icon whose Name carries the Chinese meaning and whose
        /// click goes to label32_Click.
        /// </summary>
        private void showNewWord()
        {
            // SQLite `LIMIT offset,count` form: page 3 gives offset (3-1)*10 = 20, so rows 21–30
            // are returned.
            String sql = "SELECT * FROM newword  LIMIT " + ((this.newWordPageNow - 1) * 10).ToString() + ",10";
            System.Console.WriteLine(sql);
            DataTable db = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sql, null);
            string json = sqlitehelper.ToJson(db, "data");
            JObject jo = NewConcept.common.HttpUtils.str_to_json(json);

            int count = db.Rows.Count;  //获取行数
            // fillCount is shared with filling, which overwrites it with the ranking row count
            // whenever the ranking is loaded.
            fillCount = count;
            this.tableLayoutPanel5.Controls.Clear();
            // Detaching before attaching keeps exactly one CellPaint handler even though
            // showNewWord runs on every page change and after every delete.
            this.tableLayoutPanel5.CellPaint -= this.tableLayoutPanel5_CellPaint;
            this.tableLayoutPanel5.CellPaint += this.tableLayoutPanel5_CellPaint;
            for (int i = 0; i < count; i++)
            {
                Label label1 = new Label();
                label1.Anchor = AnchorStyles.None;
                label1.AutoSize = false;
                label1.Font = new Font("楷体", 14.25f);
                label1.BackColor = Color.Transparent;
                label1.Size = new Size(235, 50);
                label1.TabIndex = 0;
                label1.TextAlign = ContentAlignment.MiddleLeft;
                // Name keeps the bare word because Text gets a number prefix; the delete handler
                // below reads Name to build its WHERE clause.
                label1.Name = (string)jo["data"][i]["word"];
                ToolTip tip = new ToolTip();
                tip.AutoPopDelay = 1000;
                tip.ShowAlways = true;
                tip.SetToolTip(label1, "点我删除");
                // The lambda captures this label1 instance, so each row's click deletes its own
                // word even though the loop variable is reused.
                label1.Click += (sender1, e1) =>
                {
                    DialogResult dr = MessageBox.Show("是否确认要删除？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.OK)
                    {
                        // Single quotes in the word are doubled so the value stays inside the SQL
                        // string literal.
                        String sql1 = "DELETE FROM newword WHERE word='" + label1.Name.Replace("'", "''") + "'";
                        System.Console.WriteLine(sql1);
                        // A failed delete is only written to the console; the user sees no message
                        // and the list is reloaded anyway.
                        try
                        {
                            int result = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, sql1, null);
                            System.Console.WriteLine(result);
                        }
                        catch
                        {
                            System.Console.WriteLine("删除失败");
                        }
                    }
                    else
                    {
                        System.Console.WriteLine("取消删除！");
                    }
                    // Reloads the same page whether the delete ran or was cancelled; newWordPage
                    // is not recalculated here, so the page count stays what label47_Click
                    // computed.
                    showNewWord();
                };
                // Numbering continues across pages: page 2, i = 0 gives (2-1)*10 + 0 + 1 = 11,
                // shown as "11.word".
                label1.Text = ((this.newWordPageNow - 1) * 10 + i + 1).ToString() + "." + (string)jo["data"][i]["word"];
                this.tableLayoutPanel5.Controls.Add(label1);
                Label labelpron = new Label();
                labelpron.Anchor = AnchorStyles.None;
                labelpron.AutoSize = false;
                labelpron.Font = new Font("楷体", 14.25f);
                labelpron.BackColor = Color.Transparent;
                labelpron.Size = new Size(235, 50);
                labelpron.TabIndex = 0;
                labelpron.TextAlign = ContentAlignment.MiddleLeft;
                labelpron.Name = (string)jo["data"][i]["pron"];
                // The pron column is stored URL-encoded and is decoded as UTF-8; an empty result
                // leaves the cell blank, anything else is wrapped in square brackets.
                string pron = System.Web.HttpUtility.UrlDecode((string)jo["data"][i]["pron"], System.Text.Encoding.UTF8);
                System.Console.WriteLine("str---" + pron);
                if (pron.Length == 0)
                {
                    labelpron.Text = "";
                }
                else
                {
                    labelpron.Text = "[" + pron + "]";
                }

                this.tableLayoutPanel5.Controls.Add(labelpron);
                Label label2 = new Label();
                label2.Anchor = AnchorStyles.None;
                label2.AutoSize = false;
                label2.Font = new Font("楷体", 14f);
                label2.BackColor = Color.Transparent;
                label2.Size = new Size(235, 50);
                // The icon file is read from the image folder beside the executable once per row;
                // a missing file makes Image.FromFile throw and stops the rebuild partway.
                label2.Image = Image.FromFile(Application.StartupPath + "/image/fanyi.png");
                label2.ImageAlign = ContentAlignment.MiddleRight;
                label2.TabIndex = 0;
                label2.TextAlign = ContentAlignment.MiddleRight;
                label2.Click += this.label32_Click;
                label2.Cursor = Cursors.Hand;
                System.Console.WriteLine(label2);
                // The translation sits in Name, not Text, so the cell shows only the icon.
                label2.Name = (string)jo["data"][i]["word_cn"];
                this.tableLayoutPanel5.Controls.Add(label2);
            }
        }

        /// <summary>
        /// Next page: on the last page (e.g. newWordPage = 3, newWordPageNow = 3) it just hides
        /// itself; otherwise it re-shows the previous-page label, advances and reloads.
        /// </summary>
        private void label102_Click(object sender, EventArgs e)
        {
            if (this.newWordPageNow == this.newWordPage)
            {
                this.label102.Hide();
            }
            else
            {
                this.label101.Show();
                this.newWordPageNow++;
                showNewWord();
            }
        }

        /// <summary>
        /// Previous page, mirroring label102_Click: on page 1 it hides itself, otherwise it
        /// re-shows the next-page label, steps back and reloads.
        /// </summary>
        private void label101_Click(object sender, EventArgs e)
        {
            if (this.newWordPageNow == 1)
            {
                this.label101.Hide();
            }
            else
            {
                this.label102.Show();
                this.newWordPageNow--;
                showNewWord();
            }
        }

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void drawCircle1(object sender, EventArgs e)//绘图
        {
            // The ellipse comes from pictureBox21's client rectangle, and the same Region object
            // is given to pictureBox20, so both are clipped to pictureBox21's size.
            GraphicsPath gp = new GraphicsPath();
            gp.AddEllipse(this.pictureBox21.ClientRectangle);
            Region region = new Region(gp);
            this.pictureBox21.Region = region;
            this.pictureBox20.Region = region;
            // The path can be disposed once the Region is built, since the Region holds its own
            // geometry.
            gp.Dispose();
        }

        /// <summary>
        /// 排行榜
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label84_Click(object sender, EventArgs e)
        {
            // Unlike the word list, this also shows panel16, which holds the ranking controls.
            panel13.Show();
            panel15.Show();
            panel16.Show();


            drawCircle1(sender, e);
            // The panels are shown before the login check, so a user who is not logged in sees
            // them empty along with the warning.
            if (login.status.Equals("success"))//判断是否登录，1.成功登录
            {
                this.showTodayRanking(sender, e);
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// 排行主函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showTodayRanking(object sender, EventArgs e)
        {
            // Changing SelectedItem can raise comboBox4_SelectedIndexChanged, which already loads
            // the ranking; the lines below then load page one again.
            this.comboBox4.SelectedItem = "今天";
            startRank = 1;
            typeRank = "D";
            fillingHead(typeRank);
            filling(0, typeRank);
        }
        /// <summary>
        /// Asks the ranking service for one row (start=0, total=1). From it the method reads the
        /// top-ranked user, and from the my* fields the current user's avatar, name, dub count,
        /// total score and rank, then fills the header controls. The sign it computes is stored in
        /// strSign_Ranking for filling to reuse.
        /// </summary>
        private void fillingHead(String typeRank)
        {
            //获取uid以及头像信息
            string uid = login.uid;
            System.Console.WriteLine("uid--" + uid);
            string sign = CreateSign_Ranking(uid, "0");
            strSign_Ranking = sign;
            string urlRankingHead = "http://ranking.example/ecollege/getTopicRanking.jsp?shuoshuotype=3&topic=voa&topicid=0&uid=" + uid + "&type=" + typeRank + "&start=0&total=1&sign=" + sign;
            System.Console.WriteLine("url--" + urlRankingHead);
            JObject jsonObject = NewConcept.common.HttpUtils.str_to_json(NewConcept.common.HttpUtils.Get(urlRankingHead, System.Text.Encoding.GetEncoding("utf-8")));

            System.Console.WriteLine("jo----" + jsonObject);
            string ImgSrcO = "";
            // Only the avatar lookup is guarded: if data has no first entry the exception is
            // logged and ImgSrcO stays empty.
            try
            {
                if ((string)jsonObject["data"][0]["imgSrc"] == "")
                {
                    ImgSrcO = "http://avatar.example/uc_server/images/noavatar_middle.jpg";
                }
                else
                {
                    ImgSrcO = (string)jsonObject["data"][0]["imgSrc"];
                }
            }
            catch (Exception e1)
            {
                System.Console.WriteLine(e1);
            }
            System.Console.WriteLine("第一名头像--" + ImgSrcO);
            string nameO = "";
            // An empty name falls back to the user's uid; the same rule is used per row in
            // filling.
            if ((string)jsonObject["data"][0]["name"] == "")
            {
                nameO = (string)jsonObject["data"][0]["uid"];
            }
            else
            {
                nameO = (string)jsonObject["data"][0]["name"];
            }
            System.Console.WriteLine("第一名名字--" + nameO);
            string imgSrc = (string)jsonObject["myimgSrc"];
            System.Console.WriteLine("我的头像--" + jsonObject["myimgSrc"]);
            string name = (string)jsonObject["myname"];
            System.Console.WriteLine("我的名字--" + jsonObject["myname"]);
            string count = (string)jsonObject["mycount"];
            System.Console.WriteLine("配音数--" + jsonObject["mycount"]);
            string scores = (string)jsonObject["myscores"];
            System.Console.WriteLine("总分--" + jsonObject["myscores"]);
            // mycount and myscores arrive as strings and must be whole numbers, since int.Parse
            // throws on anything else.
            int ss = int.Parse(scores);
            int cc = int.Parse(count);
            string ave = "";
            if (cc != 0)
            {
                // Decimal division rounded to 3 places: scores 250, count 3 gives 83.333; a zero
                // count skips the division and shows "0.00".
                ave = Convert.ToString((double)Math.Round((decimal)ss / cc, 3));
                System.Console.WriteLine("平均分--" + ave);
            }
            else
            {
                ave = "0.00";
                System.Console.WriteLine("平均分--0.00");
            }
            string rankFull = (string)jsonObject["myranking"];
            System.Console.WriteLine("排名--" + jsonObject["myranking"]);
            // PictureBox.Load downloads the image synchronously, so the UI waits on both avatar
            // requests.
            pictureBox20.Load(ImgSrcO);
            label62.Text = nameO;
            pictureBox21.Load(imgSrc);
            label57.Text = name;
            label87.Text = "配音数:" + count;
            label58.Text = "平均分:" + ave;
            label54.Text = "排名:" + rankFull;
            label86.Text = "总分" + scores;
        }
        /// <summary>
        /// Fetches up to ten ranking rows starting at offset start for period typeRank. It uses the
        /// uid field and the sign last stored by fillingHead, which was built with start "0"
        /// whatever offset is requested here. It then rebuilds tableLayoutPanel6 with six cells per
        /// row.
        /// </summary>
        private void filling(int start, String typeRank)
        {
            //排名

            string urlRanking = "http://ranking.example/ecollege/getTopicRanking.jsp?shuoshuotype=3&topic=voa&topicid=0&uid=" + uid + "&type=" + typeRank + "&start=" + start.ToString() + "&total=10&sign=" + strSign_Ranking;
            System.Console.WriteLine("url--" + urlRanking);
            JObject jsonObjectch = NewConcept.common.HttpUtils.str_to_json(NewConcept.common.HttpUtils.Get(urlRanking, System.Text.Encoding.GetEncoding("utf-8")));
            System.Console.WriteLine("jo----" + jsonObjectch);
            // result is the row count the service reports; it bounds the loop and is kept in a
            // field so label55_Click can tell whether a further page may exist.
            result = (int)jsonObjectch["result"];
            this.tableLayoutPanel6.Controls.Clear();
            fillCount = result;
            this.tableLayoutPanel6.CellPaint -= this.tableLayoutPanel6_CellPaint;
            this.tableLayoutPanel6.CellPaint += this.tableLayoutPanel6_CellPaint;
            // Cells are added in this order: rank, avatar, name, total score, average, dub count.
            // TableLayoutPanel fills cells in add order, so that order fixes the columns.
            for (int i = 0; i < result; i++)
            {
                string rank = (string)jsonObjectch["data"][i]["ranking"];
                System.Console.WriteLine(jsonObjectch["data"][i]["ranking"]);
                Label labelRank = new Label();
                labelRank.Anchor = AnchorStyles.None;
                labelRank.AutoSize = true;
                labelRank.Name = "labelRank" + i;
                labelRank.Size = new Size(47, 12);
                labelRank.TabIndex = 0;
                labelRank.Text = rank;
                labelRank.Font = new Font("楷体", 8F, FontStyle.Regular, GraphicsUnit.Point, 134);
                this.tableLayoutPanel6.Controls.Add(labelRank);
                string gg = "";
                // An empty imgSrc is replaced by a fixed default avatar address, as in
                // fillingHead.
                if ((string)jsonObjectch["data"][i]["imgSrc"] == "")
                {
                    gg = "http://avatar.example/uc_server/images/noavatar_middle.jpg";
                }
                else
                {
                    gg = (string)jsonObjectch["data"][i]["imgSrc"];
                }
                System.Console.WriteLine(gg);
                PictureBox pictureBoxImg = new PictureBox();
                pictureBoxImg.Anchor = AnchorStyles.None;
                pictureBoxImg.Name = "pictureBoxImg" + i;
                pictureBoxImg.Size = new Size(31, 31);
                pictureBoxImg.SizeMode = PictureBoxSizeMode.Zoom;
                pictureBoxImg.TabIndex = 1;
                pictureBoxImg.TabStop = false;
                pictureBoxImg.Load(gg);
                this.tableLayoutPanel6.Controls.Add(pictureBoxImg);
                string name1;
                if ((string)jsonObjectch["data"][i]["name"] == "")
                {
                    name1 = (string)jsonObjectch["data"][i]["uid"];
                }
                else
                {
                    name1 = (string)jsonObjectch["data"][i]["name"];
                }
                System.Console.WriteLine(name1);
                Label labelName = new Label();
                labelName.Anchor = AnchorStyles.Left;
                labelName.AutoSize = true;
                labelName.Name = "labelName" + i;
                labelName.Size = new Size(47, 12);
                labelName.TabIndex = 2;
                labelName.Text = name1;
                labelName.Font = new Font("楷体", 8F, FontStyle.Regular, GraphicsUnit.Point, 134);
                this.tableLayoutPanel6.Controls.Add(labelName);
                string count = (string)jsonObjectch["data"][i]["count"];
                System.Console.WriteLine(jsonObjectch["data"][i]["count"]);
                // This dub-count label is built here but added only at the end of the row, so it
                // lands in the last column; it gets no explicit Font.
                Label labelNameSen = new Label();
                labelNameSen.Anchor = AnchorStyles.Right;
                labelNameSen.AutoSize = true;
                labelNameSen.Name = "labelNameSen" + i;
                labelNameSen.Size = new Size(47, 12);
                labelNameSen.TabIndex = 2;
                labelNameSen.Text = "配音数:" + count;
                string scores = (string)jsonObjectch["data"][i]["scores"];
                System.Console.WriteLine(jsonObjectch["data"][i]["scores"]);
                Label labelScore = new Label();
                labelScore.Anchor = AnchorStyles.Right;
                labelScore.AutoSize = true;
                labelScore.Name = "labelScore" + i;
                labelScore.Size = new Size(47, 12);
                labelScore.TabIndex = 2;
                labelScore.Text = "总分:" + scores;
                labelScore.Font = new Font("楷体", 8F, FontStyle.Regular, GraphicsUnit.Point, 134);
                this.tableLayoutPanel6.Controls.Add(labelScore);
                //平均分
                int ss = int.Parse(scores);
                int cc = int.Parse(count);
                string ave = "";
                if (cc != 0)
                {
                    // "{0:F}" formats with two decimals: 250/3 shows as 83.33, while fillingHead
                    // rounds the same figures to three places.
                    ave = string.Format("{0:F}", (double)ss / cc);
                    System.Console.WriteLine("平均分--" + ave);
                }
                else
                {
                    ave = "0.00";
                    System.Console.WriteLine("平均分--0.00");
                }
                Label labelTotleAve = new Label();
                labelTotleAve.Anchor = AnchorStyles.Right;
                labelTotleAve.AutoSize = true;
                labelTotleAve.Name = "labelTotleAve" + i;
                labelTotleAve.Size = new Size(47, 12);
                labelTotleAve.TabIndex = 2;
                labelTotleAve.Text = "平均分:" + ave;
                labelTotleAve.Font = new Font("楷体", 8F, FontStyle.Regular, GraphicsUnit.Point, 134);
                this.tableLayoutPanel6.Controls.Add(labelTotleAve);
                // Added last so the dub count appears after the average.
                tableLayoutPanel6.Controls.Add(labelNameSen);
            }
        }
        /// <summary>
        /// 生成sign
        /// </summary>
        /// <param name="uid">用户id</param>
        /// <param name="start">下标</param>
        /// <returns>sign</returns>
        public string CreateSign_Ranking(String uid, string start)
        {
            string dateTimes = DateTime.Now.ToString("yyyy-MM-dd");
            //制作sign
            System.Security.Cryptography.MD5 md = new System.Security.Cryptography.MD5CryptoServiceProvider();
            string str_md5 = uid + "newconcept0" + start + "10" + dateTimes;
            // Trim acts on the whole joined string, so only leading spaces of uid and trailing
            // characters of the date part are affected; Encoding.Default is the system's default
            // code page.
            Byte[] t = Encoding.Default.GetBytes(str_md5.Trim());
            Byte[] retVal = md.ComputeHash(t);
            // BitConverter gives "AB-CD-…"; removing dashes and lowercasing leaves 32 hex
            // characters.
            return BitConverter.ToString(retVal).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any period change returns to the first ranking page before reloading the header and
            // rows.
            startRank = 1;

            if (comboBox4.SelectedItem == "今天")
            {
                typeRank = "D";
                fillingHead(typeRank);
                filling(0, typeRank);
            }
            else if (comboBox4.SelectedItem == "本周")
            {
                typeRank = "W";
                fillingHead(typeRank);
                filling(0, typeRank);
            }
            else
            {
                // Any selection other than 今天 or 本周 falls through to the monthly type "M".
                typeRank = "M";
                fillingHead(typeRank);
                filling(0, typeRank);
            }
        }
        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label56_Click(object sender, EventArgs e)
        {
            // startRank is 1-based; the offset sent is (startRank-1)*10, so going from page 3 to
            // page 2 requests offset 10.
            if (this.startRank == 1)
            {
                MessageBox.Show("没有数据了");
            }
            else
            {
                this.startRank--;
                fillingHead(typeRank);
                filling((startRank - 1) * 10, typeRank);
            }
        }
        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label55_Click(object sender, EventArgs e)
        {
            // Fewer than ten rows last time means the last page was reached. If the last page
            // holds exactly ten rows, the next click loads an empty page, and its result of 0 then
            // blocks further clicks.
            if (this.result < 10)
            {
                MessageBox.Show("没有数据了");
            }
            else
            {
                this.startRank++;
                fillingHead(typeRank);
                filling((startRank - 1) * 10, typeRank);
            }
        }
        /// <summary>
        /// 点击下载视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label93_Click(object sender, EventArgs e)
        {
            label93.Hide();
            string path2 = path + "\\save\\" + dubID + ".mp4";
            // The first three characters of dubID form a folder segment of the video address, e.g.
            // "313005" gives "313"; a dubID shorter than three characters makes Substring throw.
            string dubID1 = dubID.Substring(0, 3);
            DownLoad_Video("http://media.example/video/voa/" + dubID1 + "/" + dubID + ".mp4");
            string generatedata = DateTime.Now.ToString();
            // Parameters carry the timestamp and id, so they need no quoting.
            string sql = "update voa set download=1,createTime=@createTime where voaId=@voaId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@createTime", generatedata),
                new SQLiteParameter("@voaId", dubID)
            };
            int result1 = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, sql, parameters);
            // Success is judged only by whether a voa row was updated, not by the outcome of
            // DownLoad_Video.
            if (result1 > 0)
            {
                MessageBox.Show("下载成功！", "系统提示");
            }
            else
            {
                MessageBox.Show("下载失败！", "系统提示");
            }

        }

        /// <summary>
        /// 评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label63_Click(object sender, EventArgs e)//评论
        {

            string commentStr = textBox2.Text;
            // Whitespace-only input is rejected, but the untrimmed text is what gets sent and
            // displayed.
            if (textBox2.Text.Trim().Length != 0)
            {
                System.Console.WriteLine("comment---" + commentStr);
                //通过URL提交评论
                string Url2 = "http://comments.example/voa/UnicomApi?voaid=" + dubID + "&backId=" + agreeID + "&shuoshuotype=0&format=json&show=yes&topic=voa&userid=" + login.uid + "&protocol=60002&content=" + System.Web.HttpUtility.UrlEncode(commentStr) + "&username=" + login.username;
                // The service reply is not inspected; the comment is shown locally whatever it
                // returns.
                string result3 = NewConcept.common.HttpUtils.Get(Url2, System.Text.Encoding.GetEncoding("utf-8"));
                this.textBox2.Text = "";
                Label labelCommentT = new Label();
                labelCommentT.Text = commentStr;
                labelCommentT.AutoSize = true;
                labelCommentT.ForeColor = Color.Red;
                labelCommentT.BackColor = Color.Transparent;
                labelCommentT.Font = new Font("楷体", 13F);
                // X = panel18.Width starts the label just beyond the right edge; Y is random
                // within the panel height minus the label height, and Random.Next throws if that
                // bound is negative.
                labelCommentT.Location = new Point(this.panel18.Width, new Random().Next(this.panel18.Height - labelCommentT.Height));
                this.panel18.Controls.Add(labelCommentT);
                // listComment is what timer1_Tick scrolls; labels are added here and never taken
                // out.
                listComment.Add(labelCommentT);
            }
            else
            {
                //弹出提示框
                MessageBox.Show("评论内容不能为空！", "提示");

            }
        }

        private void pictureBox7_Click(object sender, EventArgs e)
        {//点赞
            // The local agree table records which ids were already liked; a null agreeID is
            // matched as an empty string.
            string sql10 = "SELECT COUNT(1) AS num FROM agree WHERE agree = '" + (agreeID ?? "").Replace("'", "''") + "';";
            DataTable dt10 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sql10, null);
            string json10 = sqlitehelper.ToJson(dt10, "data");
            JObject jsonO10 = NewConcept.common.HttpUtils.str_to_json(json10);
            int cc = (int)jsonO10["data"][0]["num"];
            // Only the first like per id reaches the service; the local row inserted next blocks
            // any repeat.
            if (cc == 0)
            {
                string Url3 = "http://comments.example/voa/UnicomApi?protocol=61001&id=" + agreeID;
                string result3 = NewConcept.common.HttpUtils.Get(Url3, System.Text.Encoding.GetEncoding("utf-8"));
                string sql11 = "INSERT INTO agree(agree) VALUES('" + (agreeID ?? "").Replace("'", "''") + "');";
                int result11 = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, sql11, null);
                // label64 must hold integer text; the count is bumped locally rather than read
                // back from the service.
                label64.Text = (int.Parse(label64.Text) + 1).ToString();
                pictureBox7.Image = Image.FromFile(Application.StartupPath + "/image/agree.png");
            }
            else
            {
                MessageBox.Show("已经点过赞了！");
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            foreach (Label childLb in listComment)
            {
                // Each tick moves every comment 5 px left; once a label's right edge passes 0 it
                // jumps back to the panel's right edge, so comments loop forever.
                childLb.Left = childLb.Left - 5;
                if (childLb.Right < 0)
                {
                    childLb.Left = this.panel18.Width;
                }
            }
        }



        private void label85_Click(object sender, EventArgs e)
        {
            // Hands a fixed web address to the shell, which opens it in the default browser.
            System.Diagnostics.Process.Start("http://apps.example/");
        }

        private void label96_Click(object sender, EventArgs e)
        {
            // The three tab labels mark the active tab orange and the others white. label90 and
            // label70 hide the earlier tabs' panels before showing their own, while label96 only
            // shows panel21.
            this.label96.ForeColor = Color.Orange;
            this.label90.ForeColor = Color.White;
            this.label70.ForeColor = Color.White;
            this.panel21.Show();
        }

        private void label90_Click(object sender, EventArgs e)
        {
            this.label96.ForeColor = Color.White;
            this.label90.ForeColor = Color.Orange;
            this.label70.ForeColor = Color.White;
            this.panel21.Hide();
            this.panel22.Show();
        }

        private void label70_Click(object sender, EventArgs e)
        {
            this.label96.ForeColor = Color.White;
            this.label90.ForeColor = Color.White;
            this.label70.ForeColor = Color.Orange;
            this.panel21.Hide();
            this.panel22.Hide();
            this.panel23.Show();
        }
        /// <summary>
        /// 点击页面切换图片的显示
        /// </summary>
        private void clickPic()
        {
            // All three players are stopped before the view switches, so no audio or video keeps
            // playing behind the new page.
            this.axWindowsMediaPlayer1.Ctlcontrols.stop();
            this.axWindowsMediaPlayer2.Ctlcontrols.stop();
            this.axWindowsMediaPlayer3.Ctlcontrols.stop();
            doClear();
            // Every book selection restarts at page 1.
            pageNow = 1;
            // button is set elsewhere: "lesson" counts pages for the current series, "word" opens
            // the level view, and any other value only logs.
            if (button == "lesson")
            {
                this.label91.Show();
                this.panel8.Hide();
                this.panel4.Hide();
                this.panel1.Hide();
                countPages(series);
            }
            else if (button == "word")
            {
                this.label91.Show();
                this.panel11.Hide();
                this.panel8.Show();
                this.panel6.Show();
                this.panel10.Hide();
                this.panel9.Hide();
                this.panel7.Hide();
                System.Console.WriteLine("单词闯关");
                displayLevel();
            }
            else
            {
                System.Console.WriteLine("其他按钮");
            }

        }
        /// <summary>
        /// 首页菜单列表图片点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox8_Click(object sender, EventArgs e)
        {
            // Each picture box handler below follows this pattern: set the caption in label91, set
            // series, then call clickPic, which reads series only in the lesson branch.
            this.label91.Text = "1年级上（新起点）";
            this.series = 205;
            clickPic();
        }

        private void pictureBox9_Click(object sender, EventArgs e)
        {
            this.label91.Text = "1年级下（新起点）";
            this.series = 206;
            clickPic();

        }

        private void pictureBox10_Click(object sender, EventArgs e)
        {
            this.label91.Text = "2年级上（新起点）";
            this.series = 207;
            clickPic();
        }

        private void pictureBox11_Click(object sender, EventArgs e)
        {
            this.label91.Text = "2年级下（新起点）";
            this.series = 208;
            clickPic();
        }

        private void pictureBox15_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级上（新起点）";
            this.series = 209;
            clickPic();
        }

        private void pictureBox14_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级下（新起点）";
            this.series = 210;
            clickPic();
        }

        private void pictureBox13_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级上（新起点）";
            this.series = 211;
            clickPic();
        }

        private void pictureBox12_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级下（新起点）";
            this.series = 212;
            clickPic();
        }

        private void pictureBox22_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级上（新起点）";
            this.series = 213;
            clickPic();
        }

        private void pictureBox19_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级下（新起点）";
            this.series = 214;
            clickPic();
        }

        private void pictureBox17_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级上（新起点）";
            this.series = 215;
            clickPic();
        }

        private void pictureBox16_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级下（新起点）";
            this.series = 216;
            clickPic();
        }

        private void pictureBox34_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级上（PEP）";
            this.series = 222;
            clickPic();
        }

        private void pictureBox33_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级下（PEP）";
            this.series = 223;
            clickPic();
        }

        private void pictureBox32_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级上（PEP）";
            this.series = 224;
            clickPic();
        }

        private void pictureBox31_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级下（PEP）";
            this.series = 225;
            clickPic();
        }

        private void pictureBox30_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级上（PEP）";
            this.series = 226;
            clickPic();
        }

        private void pictureBox29_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级下（PEP）";
            this.series = 227;
            clickPic();
        }

        private void pictureBox28_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级上（PEP）";
            this.series = 228;
            clickPic();
        }

        private void pictureBox27_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级下（PEP）";
            this.series = 229;
            clickPic();
        }

        private void pictureBox38_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级上（精通）";
            this.series = 230;
            clickPic();
        }

        private void pictureBox37_Click(object sender, EventArgs e)
        {
            this.label91.Text = "3年级下（精通）";
            this.series = 231;
            clickPic();
        }

        private void pictureBox36_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级上（精通）";
            this.series = 232;
            clickPic();
        }

        private void pictureBox35_Click(object sender, EventArgs e)
        {
            this.label91.Text = "4年级下（精通）";
            this.series = 233;
            clickPic();
        }

        private void pictureBox26_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级上（精通）";
            this.series = 234;
            clickPic();
        }

        private void pictureBox25_Click(object sender, EventArgs e)
        {
            this.label91.Text = "5年级下（精通）";
            this.series = 235;
            clickPic();
        }

        private void pictureBox24_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级上（精通）";
            this.series = 236;
            clickPic();
        }

        private void pictureBox23_Click(object sender, EventArgs e)
        {
            this.label91.Text = "6年级下（精通）";
            this.series = 237;
            clickPic();
        }

        /// <summary>
        /// 删除表格中的一行
        /// </summary>
        /// <param name="panel">表格</param>
        /// <param name="row_index_to_remove">行下标</param>
        public void remove_row(TableLayoutPanel panel, int row_index_to_remove)
        {
            if (row_index_to_remove >= panel.RowCount)
            {
                return;
            }
            for (int i = 0; i < panel.ColumnCount; i++)
            {
                Control control = panel.GetControlFromPosition(i, row_index_to_remove);
                panel.Controls.Remove(control);
            }
            // Rows are moved in ascending order, so each target cell was vacated just before,
            // either by the removal or by the previous shift.
            for (int i = row_index_to_remove + 1; i < panel.RowCount; i++)
            {
                for (int j = 0; j < panel.ColumnCount; j++)
                {
                    Control control = panel.GetControlFromPosition(j, i);
                    if (control != null)
                    {
                        panel.SetRow(control, i - 1);
                    }
                }
            }
            // The last RowStyle is dropped rather than the removed row's style, so styles keep
            // their positions; RowStyles must hold at least RowCount entries or RemoveAt throws.
            panel.RowStyles.RemoveAt(panel.RowCount - 1);
            panel.RowCount--;
        }


    }
}
