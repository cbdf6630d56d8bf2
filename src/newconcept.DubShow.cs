/*
 * Builds the main form's dubbing-show and textbook screens from a remote lesson API and a local
 * SQLite database. A ranking page of dub submissions is fetched for the current dubID and
 * pageNumber and turned into clickable rows; clicking a row plays that dub, floats its comments
 * across panel18 and sets the like icon from the local agree table. The recommendation handlers
 * list five lessons from the voa table, and choosing one sets dubID, calls showVideo and, while
 * the lesson's sentenceNum is still 0, calls getSentence to copy its sentences into voaText.
 * label13_Click then reads voaText for dubID, so getSentence must have stored rows for that lesson
 * before dubbing starts. Form-level fields such as dubID, series, button, agreeID, start, end and
 * the recording list and dictionaries carry state between these handlers.
 */
using System;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using System.IO;
using WMPLib;
using Newtonsoft.Json.Linq;
using System.Drawing;
using NewConcept.common;
using System.Web.Script.Serialization;
using AutoUpdaterDotNET;

namespace NewConcept
{
    //首页
    public partial class newconcept : Form
    {
        /// <summary>
        /// Fills tableLayoutPanel18 with one ranking page of ten or fewer entries. It reads
        /// TotalPage and Counts from the response and works out the row count for this page. Each
        /// row then adds five controls in a fixed order: rank, avatar, name, total score and like
        /// count. The avatar and the name label get click handlers with the same body, so a change
        /// to what happens on click has to be made in both.
        /// </summary>
        private void fillingRankData()
        {
            // The page size of 10 in this query is also hard-coded in the row-count arithmetic and
            // the rank numbering below, so all three must change together.
            String url = "http://voa.lessons.example/voa/UnicomApi?voaid="+dubID+"&protocol=60001&pageNumber="+pageNumber+"&pageCounts=10&format=json&topic=voa&selectType=3&sort=1&platform=android";

            System.Console.WriteLine("fillingurl--"+url);
            // HttpUtils.Get returns the whole response body as a string, and it is parsed to a
            // JObject before anything on the page is rebuilt.
            JObject jo = HttpUtils.str_to_json(HttpUtils.Get(url, System.Text.Encoding.GetEncoding("utf-8")));
            Console.WriteLine(jo);

            // Both casts need the keys to be present with numeric values, otherwise the explicit
            // JToken conversion throws before the old rows are cleared.
            totalPage =(int) jo["TotalPage"];
            counts =(int)jo["Counts"];
            
            int num = 0;
            // Only the last page can be short. With Counts 23 and TotalPage 3, page 3 gives 23 -
            // 10*2 = 3 rows, and pages 1 and 2 give 10 each. With Counts 20 and TotalPage 2, page
            // 2 still gives 10.
            if (pageNumber == totalPage)
            {
                num = counts-10*(pageNumber-1);
            }else {
                num = 10;
            }
            
            // The old page's controls are removed first. The new controls are added without cell
            // coordinates, so the table places them in successive cells, and the order of the five
            // Add calls in each pass sets which column each one lands in.
            tableLayoutPanel18.Controls.Clear();
            // fillCount keeps this page's row count in form-level state for other members of the
            // form.
            fillCount = num;
            // Removing the handler before adding it keeps exactly one CellPaint subscription
            // however often the page is refilled. Removing a handler that is not attached does
            // nothing.
            tableLayoutPanel18.CellPaint -= tableLayoutPanel18_CellPaint;
            tableLayoutPanel18.CellPaint += tableLayoutPanel18_CellPaint;
            System.Console.WriteLine("num---"+num);
            // The data array must hold at least num entries, otherwise indexing jo["data"][i]
            // fails part-way through building the rows.
            for (int i = 0; i < num; i++)
            {
                // video and id are declared inside the loop, so each row's click handlers capture
                // that row's own values and not the last row's.
                string video = (String)jo["data"][i]["videoUrl"];
                string id = (String)jo["data"][i]["id"];

                Label number = new Label();
                number.Anchor = System.Windows.Forms.AnchorStyles.None;
                number.AutoSize = true;
                number.Name = "labelRank" + i.ToString();
                number.Size = new System.Drawing.Size(47, 12);
                number.TabIndex = 0;
                // Gives the overall rank across pages: page 3, i = 0 gives (3-1)*10 + 1 + 0 = 21.
                number.Text = (((pageNumber - 1)*10) + 1 + i).ToString();
                number.Font = new System.Drawing.Font("楷体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                tableLayoutPanel18.Controls.Add(number);


                string imgSrc = "";

                // Only an empty ImgSrc falls back to the default avatar. A missing key casts to
                // null, which does not equal the empty string, so null goes through to Load
                // unchanged.
                if ((String)jo["data"][i]["ImgSrc"] == "")
                {
                    imgSrc = "http://static1.lessons.example/uc_server/images/noavatar_middle.jpg";
                }
                else
                {
                    imgSrc = (String)jo["data"][i]["ImgSrc"];
                }

                Console.WriteLine(imgSrc);
                PictureBox img = new PictureBox();
                img.Anchor = System.Windows.Forms.AnchorStyles.None;
                img.Name = "pictureBoxImg" + i.ToString();
                img.Size = new System.Drawing.Size(31, 31);
                img.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                img.TabIndex = 1;
                img.TabStop = false;
                // Load fetches the image from the URL right away, so each row costs one download
                // before the next row is built.
                img.Load(imgSrc);
                img.Cursor = Cursors.Hand;
                // Each row gets its own ToolTip instance carrying the same hint text.
                ToolTip tips2 = new ToolTip();
                tips2.AutoPopDelay = 1000;
                tips2.ShowAlways = true;
                tips2.SetToolTip(img, "点击查看详情");

                // A click plays this submission and loads its comments. It records id as agreeID,
                // swaps panel4 for panel17 and points player 1 at the submission's video. It then
                // requests up to 100 comment entries for this backId and adds one floating label
                // per text comment. Finally it sets the like icon from the local agree table.
                img.Click += (sender1, e1) =>
                {
                    agreeID = id;
                    Console.WriteLine("pictureBoxImgvideo---" + video);
                    panel4.Hide();
                    panel17.Show();
                    axWindowsMediaPlayer1.URL = "http://static.lessons.example/" + video;
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                    // doClear runs before any new comment labels are created, so it comes before
                    // the additions to panel18 and listComment below.
                    doClear();

                    //获取点赞评论，生成动画
                    string comUrl = "http://voa.lessons.example/voa/UnicomApi?voaid=" + dubID + "&protocol=60001&backId=" + id + "&pageNumber=1&pageCounts=100&format=json&topic=voa&sort=0&platform=android";

                    JObject comJo = HttpUtils.str_to_json(HttpUtils.Get(comUrl, System.Text.Encoding.GetEncoding("utf-8")));
                    Console.WriteLine(comJo);
                    // Any Message other than "OK" gets one placeholder label and a like count of 0
                    // instead of the comment list.
                    if (comJo["Message"].ToString() != "OK")
                    {
                        Label text2 = new Label();
                        text2.Text = "好";
                        text2.AutoSize = true;
                        text2.ForeColor = Color.Red;
                        text2.BackColor = System.Drawing.Color.Transparent;
                        text2.Font = new System.Drawing.Font("楷体", 13F);
                        // Each label starts at x = panel18.Width, just past the right edge, at a
                        // random y from 0 up to panel18.Height - label height. Random.Next throws
                        // on a negative bound, so panel18 must be at least as tall as the label.
                        text2.Location = new System.Drawing.Point(panel18.Width, new Random().Next(panel18.Height - text2.Height));
                        panel18.Controls.Add(text2);
                        listComment.Add(text2);
                        label64.Text = "0";
                    }
                    else
                    {
                        // The like count is taken from the first entry's first backList item, so
                        // an "OK" reply must have at least one of each.
                        label64.Text = comJo["data"][0]["backList"][0]["agreeCount"].ToString();
                        // Count() on the data token counts its child entries, which sets how many
                        // entries the loop looks at.
                        int comCount = comJo["data"].Count();
                        Console.WriteLine(comJo);
                        Console.WriteLine((int)comJo["Counts"]);
                        for (int j = 0; j < comCount; j++)
                        {

                            // Only entries whose ShuoShuoType is 0 become floating labels; entries
                            // of any other type are skipped.
                            if ((int)comJo["data"][j]["ShuoShuoType"] == 0)
                            {
                                Label text2 = new Label();
                                text2.Text = (string)comJo["data"][j]["ShuoShuo"];
                                text2.AutoSize = true;
                                text2.ForeColor = Color.Red;
                                text2.BackColor = System.Drawing.Color.Transparent;
                                text2.Font = new System.Drawing.Font("楷体", 13F);
                                text2.Location = new System.Drawing.Point(panel18.Width, new Random().Next(panel18.Height - text2.Height));
                                panel18.Controls.Add(text2);
                                listComment.Add(text2);

                                Console.WriteLine((string)comJo["data"][j]["ShuoShuo"]);

                            }
                        }
                    }
                    // timer1 is switched on only after listComment holds this submission's labels.
                    timer1.Enabled = true;

                    // 判断是否点赞过
                    String selectAgree = "SELECT COUNT(1) AS num FROM agree WHERE agree = '" + (agreeID == null ? null : agreeID.Replace("'", "''")) + "';";
                    // The DataTable goes through ToJson under a "data" root and is parsed back.
                    // COUNT always returns one row, so data[0].num is present even when nothing
                    // matches.
                    DataTable dtAgree = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selectAgree, null);
                    string jsonAgree = sqlitehelper.ToJson(dtAgree, "data");
                    JObject selectAgr = HttpUtils.str_to_json(jsonAgree);
                    int agreeCount = (int)selectAgr["data"][0]["num"];
                    // The old image is disposed before it is replaced. Image.FromFile keeps its
                    // source file open until the image is disposed.
                    if (pictureBox7.Image != null) pictureBox7.Image.Dispose();
                    // A count of 0 shows the not-liked icon; any match shows the liked icon.
                    if (agreeCount == 0)
                    {
                        pictureBox7.Image = Image.FromFile(Application.StartupPath + "/image/agree_no.png");
                    }
                    else
                    {
                        pictureBox7.Image = Image.FromFile(Application.StartupPath + "/image/agree.png");
                    }
                };
                tableLayoutPanel18.Controls.Add(img);



                string name = "";

                // An empty UserName falls back to the numeric-looking Userid field so the row
                // never shows a blank name.
                if ((String)jo["data"][i]["UserName"] == "")
                {
                    name = (String)jo["data"][i]["Userid"];
                }
                else
                {
                    name = (String)jo["data"][i]["UserName"];
                }

                Console.WriteLine(name);

                Label userName = new Label();
                userName.Anchor = System.Windows.Forms.AnchorStyles.Left;
                userName.AutoSize = true;
                userName.Name = "labelName" + i.ToString();
                userName.Size = new System.Drawing.Size(47, 12);
                userName.TabIndex = 2;
                userName.Text = name;

                userName.Cursor = Cursors.Hand;
                ToolTip tips3 = new ToolTip();
                tips3.AutoPopDelay = 1000;
                tips3.ShowAlways = true;
                tips3.SetToolTip(userName, "点击查看详情");

                // Same body as the avatar click handler above, plus one extra console line when
                // there are no comments; edits to one should be mirrored in the other.
                userName.Click += (sender1, e1) =>
               {
                   agreeID = id;
                   Console.WriteLine("pictureBoxImgvideo---" + video);
                   panel4.Hide();
                   panel17.Show();
                   axWindowsMediaPlayer1.URL = "http://static.lessons.example/" + video;
                   axWindowsMediaPlayer1.Ctlcontrols.play();
                   doClear();

                       //获取点赞评论，生成动画
                       string comUrl = "http://voa.lessons.example/voa/UnicomApi?voaid=" + dubID + "&protocol=60001&backId=" + id + "&pageNumber=1&pageCounts=100&format=json&topic=voa&sort=0&platform=android";

                   JObject comJo = HttpUtils.str_to_json(HttpUtils.Get(comUrl, System.Text.Encoding.GetEncoding("utf-8")));
                   Console.WriteLine(comJo);
                   Console.WriteLine(comJo["Message"].ToString() != "OK");
                   if (comJo["Message"].ToString() != "OK")
                   {
                       Console.WriteLine("没有评论");
                       Label text2 = new Label();
                       text2.Text = "好";
                       text2.AutoSize = true;
                       text2.ForeColor = Color.Red;
                       text2.BackColor = System.Drawing.Color.Transparent;
                       text2.Font = new System.Drawing.Font("楷体", 13F);
                       text2.Location = new System.Drawing.Point(panel18.Width, new Random().Next(panel18.Height - text2.Height));
                       panel18.Controls.Add(text2);
                       listComment.Add(text2);
                       label64.Text = "0";
                   }
                   else
                   {
                       label64.Text = comJo["data"][0]["backList"][0]["agreeCount"].ToString();
                       int comCount = comJo["data"].Count();
                       Console.WriteLine(comJo);
                       Console.WriteLine((int)comJo["Counts"]);
                       for (int j = 0; j < comCount; j++)
                       {

                           if ((int)comJo["data"][j]["ShuoShuoType"] == 0)
                           {
                               Label text2 = new Label();
                               text2.Text = (string)comJo["data"][j]["ShuoShuo"];
                               text2.AutoSize = true;
                               text2.ForeColor = Color.Red;
                               text2.BackColor = System.Drawing.Color.Transparent;
                               text2.Font = new System.Drawing.Font("楷体", 13F);
                               text2.Location = new System.Drawing.Point(panel18.Width, new Random().Next(panel18.Height - text2.Height));
                               panel18.Controls.Add(text2);
                               listComment.Add(text2);

                               Console.WriteLine((string)comJo["data"][j]["ShuoShuo"]);

                           }
                       }
                   }
                   timer1.Enabled = true;

                       // 判断是否点赞过
                       String selectAgree = "SELECT COUNT(1) AS num FROM agree WHERE agree = '" + (agreeID == null ? null : agreeID.Replace("'", "''")) + "';";
                   DataTable dtAgree = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selectAgree, null);
                   string jsonAgree = sqlitehelper.ToJson(dtAgree, "data");
                   JObject selectAgr = HttpUtils.str_to_json(jsonAgree);
                   int agreeCount = (int)selectAgr["data"][0]["num"];
                   if (pictureBox7.Image != null) pictureBox7.Image.Dispose();
                   if (agreeCount == 0)
                   {
                       pictureBox7.Image = Image.FromFile(Application.StartupPath + "/image/agree_no.png");
                   }
                   else
                   {
                       pictureBox7.Image = Image.FromFile(Application.StartupPath + "/image/agree.png");
                   }
               };
                userName.Font = new System.Drawing.Font("楷体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                tableLayoutPanel18.Controls.Add(userName);


                // The score label is built from the "score" field of the entry.
                string score = (String)jo["data"][i]["score"];

                Console.WriteLine(jo["data"][i]["scores"]);
                Label userScore = new Label();
                userScore.Anchor = System.Windows.Forms.AnchorStyles.Right;
                userScore.AutoSize = true;
                userScore.Name = "labelScore" + i.ToString();
                userScore.Size = new System.Drawing.Size(47, 12);
                userScore.TabIndex = 2;
                userScore.Text = "总分:" + score;
                userScore.Font = new System.Drawing.Font("楷体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                tableLayoutPanel18.Controls.Add(userScore);


                // agreeCount here is the like count reported in the ranking entry, shown as it
                // stands; the detail view's label64 gets its count from the comment request
                // instead.
                string dztotal = (String)jo["data"][i]["agreeCount"];

                Label total = new Label();
                total.Anchor = System.Windows.Forms.AnchorStyles.Right;
                total.AutoSize = true;
                total.Name = "labelTotleAve" + i.ToString();
                total.Size = new System.Drawing.Size(47, 12);
                total.TabIndex = 2;
                total.Text = "点赞数:" + dztotal;
                total.Font = new System.Drawing.Font("楷体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                tableLayoutPanel18.Controls.Add(total);

            }
        }

        //配音秀
        private void label7_Click(object sender, EventArgs e)
        {
            // Marks label7 as the active tab by making it orange and the other four tab labels
            // white, then shows the list panels and hides the playback and other panels.
            label10.ForeColor = Color.White;
            label9.ForeColor = Color.White;
            label7.ForeColor = Color.Orange;
            label61.ForeColor = Color.White;
            label132.ForeColor = Color.White;

            panel5.Show();
            panel4.Show();

            panel17.Hide();
            panel24.Hide();
            panel25.Hide();

            // All three players are paused, not stopped, so their positions are kept.
            axWindowsMediaPlayer1.Ctlcontrols.pause();
            axWindowsMediaPlayer2.Ctlcontrols.pause();
            axWindowsMediaPlayer3.Ctlcontrols.pause();

            // dubID must be an integer string here or int.Parse throws a FormatException. The
            // query asks for the next five voaIds in the current series: dubID "1001" gives IN
            // (1002,1003,1004,1005,1006). Ids missing from the table simply give fewer rows.
            int dubIDInt = int.Parse(dubID);
            string strSql = "SELECT * FROM voa WHERE series = " + series + " AND voaId IN (" + (dubIDInt + 1) + "," + (dubIDInt + 2) + "," + (dubIDInt + 3) + "," + (dubIDInt + 4) + "," + (dubIDInt + 5) + ") LIMIT 5";
            System.Console.WriteLine(strSql);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, strSql, null);
            string jsonStr = sqlitehelper.ToJson(dt, "data");

            JObject jo = HttpUtils.str_to_json(jsonStr);
            Console.WriteLine("jo---" + jo);


            tableLayoutPanel2.Controls.Clear();

            // Looping over dt.Rows.Count is consistent with indexing jo, because jo is the JSON
            // form of the same DataTable.
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                String imgUrl = jo["data"][i]["pic"].ToString();

                String title = jo["data"][i]["title"].ToString();
                String titleCn = jo["data"][i]["titleCn"].ToString();
                String readCount = jo["data"][i]["readCount"].ToString();
                String voaID = jo["data"][i]["voaId"].ToString();
                String descCn = jo["data"][i]["descCn"].ToString();

                Label lable1 = new Label();

                lable1.MouseEnter += new System.EventHandler(Mouseenter);
                lable1.MouseLeave += new System.EventHandler(Mouseleave);
                lable1.Size = new System.Drawing.Size(500, 100);
                lable1.BackColor = Color.White;
                lable1.TextAlign = ContentAlignment.MiddleLeft;
                lable1.Font = new System.Drawing.Font("楷体", 14F);
                lable1.Text = titleCn + "\r\n\r\n" + title;
                // Choosing a lesson makes it the current dubID and opens its video. If the local
                // sentenceNum is still 0, getSentence is called to download and store its
                // sentences. Once stored, sentenceNum is nonzero and later visits skip the
                // download.
                lable1.Click += (sender1, e1) =>
                {
                    panel4.Hide();
                    Console.WriteLine("click");
                    dubID = voaID;


                    showVideo(voaID, descCn);
                    string selText = "SELECT sentenceNum,sound from voa where voaId=" + voaID + "";
                    DataTable dt2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText, null);
                    String json1 = sqlitehelper.ToJson(dt2, "data");
                    System.Console.WriteLine("selText---" + json1);
                    JObject selJson = HttpUtils.str_to_json(json1);
                    string sentenceNum = selJson["data"][0]["sentenceNum"].ToString();
                    // sound from the chosen lesson's row is kept in the form-level field for other
                    // handlers.
                    sound = selJson["data"][0]["sound"].ToString();

                    if (int.Parse(sentenceNum) == 0)
                    {
                        getSentence(voaID);
                    }
                };

                PictureBox imgItem = new PictureBox();
                imgItem.Anchor = System.Windows.Forms.AnchorStyles.None;
                imgItem.BackColor = System.Drawing.Color.Transparent;
                imgItem.Size = new System.Drawing.Size(150, 100);
                imgItem.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                imgItem.TabStop = false;
                imgItem.Load(imgUrl);
                // Unlike the ranking table, these cells are given explicitly: the picture in
                // column 0 and the title label in column 1 of row i.
                tableLayoutPanel2.Controls.Add(imgItem, 0, i);
                tableLayoutPanel2.Controls.Add(lable1, 1, i);
                
            }
            // doClear runs after the grid has been rebuilt with the new lessons.
            doClear();

        }

        //配音秀
        private void label61_Click(object sender, EventArgs e)
        {
            // Builds the same five-row lesson grid as label7_Click, but the lessons are picked at
            // random rather than by id. The pool is every lesson whose category equals the first
            // three characters of dubID, minus the current lesson.
            panel5.Show();
            panel4.Show();

            panel17.Hide();
            panel24.Hide();
            panel25.Hide();

            label10.ForeColor = Color.White;
            label9.ForeColor = Color.White;
            label7.ForeColor = Color.White;
            label61.ForeColor = Color.Orange;
            label132.ForeColor = Color.White;
            axWindowsMediaPlayer1.Ctlcontrols.pause();
            axWindowsMediaPlayer2.Ctlcontrols.pause();
            axWindowsMediaPlayer3.Ctlcontrols.pause();

            // dubIDInt is parsed here as well, so a non-numeric dubID throws before the query
            // runs.
            int dubIDInt = int.Parse(dubID);
            // This local string series hides the int field series inside this method. For dubID
            // "12345" the prefix is "123". A dubID shorter than three characters makes Substring
            // throw.
            string series = dubID.Substring(0, 3);

            // ORDER BY RANDOM() means each click can list a different set of up to five lessons.
            string strSql = "SELECT * FROM voa WHERE category = " + series + " AND voaId != " + dubID + " ORDER BY RANDOM() LIMIT 5";
            System.Console.WriteLine(strSql);
            DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, strSql, null);
            string jsonStr = sqlitehelper.ToJson(dt, "data");

            JObject jo = HttpUtils.str_to_json(jsonStr);
            Console.WriteLine("jo---" + jo);


            tableLayoutPanel2.Controls.Clear();

            for (int i = 0; i < dt.Rows.Count; i++)
            {

                String imgUrl = jo["data"][i]["pic"].ToString();

                String title = jo["data"][i]["title"].ToString();
                String titleCn = jo["data"][i]["titleCn"].ToString();
                String readCount = jo["data"][i]["readCount"].ToString();
                String voaID = jo["data"][i]["voaId"].ToString();
                String descCn = jo["data"][i]["descCn"].ToString();

                Label lable1 = new Label();

                lable1.MouseEnter += new System.EventHandler(Mouseenter);
                lable1.MouseLeave += new System.EventHandler(Mouseleave);

                lable1.Size = new System.Drawing.Size(500, 100);
                lable1.BackColor = Color.White;
                lable1.TextAlign = ContentAlignment.MiddleLeft;
                lable1.Font = new System.Drawing.Font("楷体", 14F);
                lable1.Text = titleCn + "\r\n\r\n" + title;
                // Same selection logic as the label7_Click handler: set dubID, show the video, and
                // download sentences when sentenceNum is 0.
                lable1.Click += (sender1, e1) =>
                {
                    panel4.Hide();
                    Console.WriteLine("推荐");
                    dubID = voaID;

                    showVideo(voaID, descCn);
                    string selText = "SELECT sentenceNum,sound from voa where voaId=" + voaID + "";
                    DataTable dt2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText, null);
                    String json1 = sqlitehelper.ToJson(dt2, "data");
                    System.Console.WriteLine("selText---" + json1);
                    JObject selJson = HttpUtils.str_to_json(json1);
                    string sentenceNum = selJson["data"][0]["sentenceNum"].ToString();
                    sound = selJson["data"][0]["sound"].ToString();

                    if (int.Parse(sentenceNum) == 0)
                    {
                        getSentence(voaID);
                    }
                };

                PictureBox imgItem = new PictureBox();
                imgItem.Anchor = System.Windows.Forms.AnchorStyles.None;
                imgItem.BackColor = System.Drawing.Color.Transparent;
                imgItem.Size = new System.Drawing.Size(150, 100);
                imgItem.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                imgItem.TabStop = false;
                imgItem.Load(imgUrl);
                tableLayoutPanel2.Controls.Add(imgItem, 0, i);
                tableLayoutPanel2.Controls.Add(lable1, 1, i);
            }
            doClear();

        }

        //教材听读
        private void button2_Click(object sender, EventArgs e)
        {
            // The screen opens only when login.status is "success"; otherwise a warning box is
            // shown and nothing else changes.
            if (login.status.Equals("success"))
            {

                // button records which screen is active, and label94_Click reads it to choose
                // between countPages and displayLevel.
                button = "lesson";
                doClear();
                label91.Hide();
                panel6.Show();
                panel8.Show();
                panel11.Show();
                panel13.Hide();
                // The players are stopped here, while the tab handlers above only pause them.
                axWindowsMediaPlayer1.Ctlcontrols.stop();
                axWindowsMediaPlayer2.Ctlcontrols.stop();
                axWindowsMediaPlayer3.Ctlcontrols.stop();
                // panel13 was hidden a few lines above and is shown again here, so it ends up
                // visible.
                panel13.Show();
                panel15.Show();
                panel16.Show();
                panel19.Show();
                panel21.Show();


                this.label96.ForeColor = System.Drawing.Color.Orange;
                this.label90.ForeColor = System.Drawing.Color.White;
                this.label70.ForeColor = System.Drawing.Color.White;
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }
    

        //教材听读翻页
        private void label94_Click(object sender, EventArgs e)
        {
            // Each click moves label91 and series on to the next textbook in a fixed cycle: 217,
            // 218, 219, 220, 221, then back to 217. Any label text not matched by the first four
            // branches, including the last one, falls into the final else and restarts at 217.
            // pageNow is reset before the branch so the new series opens on its first page.
            pageNow = 1;
            if (label91.Text == "7年级上（人教版）")
            {
                label91.Text = "7年级下（人教版）";
                series = 218;

                // The same three-way dispatch follows every series change: "lesson" recounts pages
                // for the new series, "word" redisplays levels, and any other value only writes a
                // console line.
                if (button == "lesson")
                {
                    countPages(series);
                }
                else if (button == "word")
                {
                    displayLevel();
                }
                else
                {
                    Console.WriteLine("其他按钮");
                }

            }
            else if (label91.Text == "7年级下（人教版）")
            {
                label91.Text = "8年级上（人教版）";
                series = 219;

                if (button == "lesson")
                {
                    countPages(series);
                }
                else if (button == "word")
                {
                    displayLevel();
                }
                else
                {
                    Console.WriteLine("其他按钮");
                }

            }
            else if (label91.Text == "8年级上（人教版）")
            {
                label91.Text = "8年级下（人教版）";
                series = 220;

                if (button == "lesson")
                {
                    countPages(series);
                }
                else if (button == "word")
                {
                    displayLevel();
                }
                else
                {
                    Console.WriteLine("其他按钮");
                }
            }
            else if (label91.Text == "8年级下（人教版）")
            {
                // Example: with label91 showing the fourth series, the text moves to the fifth and
                // series becomes 221. On the next click that text matches no branch, so the else
                // resets it to 217.
                label91.Text = "9年级全（人教版）";
                series = 221;

                if (button == "lesson")
                {
                    countPages(series);
                }
                else if (button == "word")
                {
                    displayLevel();
                }
                else
                {
                    Console.WriteLine("其他按钮");
                }
            }
            else
            {
                label91.Text = "7年级上（人教版）";
                series = 217;

                if (button == "lesson")
                {
                    countPages(series);
                }
                else if (button == "word")
                {
                    displayLevel();
                }
                else
                {
                    Console.WriteLine("其他按钮");
                }
            }
        }

        /*给系统添加快捷键*/
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Shift+F1 to Shift+F5 focus a button and fire its click. Returning true marks the key
            // as handled, so it is not passed on to the focused control. All other keys go to the
            // base implementation.
            switch (keyData)
            {
                case Keys.Shift | Keys.F1:
                    this.button2.Focus();//点击主页
                    this.button2.PerformClick();
                    return true;
                case Keys.Shift | Keys.F2:
                    this.button3.Focus();//点击词汇
                    this.button3.PerformClick();
                    return true;
                case Keys.Shift | Keys.F3:
                    this.button6.Focus();//点击工具
                    this.button6.PerformClick();
                    return true;
                case Keys.Shift | Keys.F4:
                    this.button8.Focus();//点击帮助
                    this.button8.PerformClick();
                    return true;
                case Keys.Shift | Keys.F5://点击文章阅读
                    this.button7.Focus();
                    this.button7.PerformClick();
                    return true;
                // Enter is swallowed across the whole form, so it never reaches any control or
                // default button.
                case Keys.Return://禁用回车键(听录音)
                    Console.WriteLine("禁用回车");
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }

        }










        /*
         * 以下方法为公共方法
         */



        /*
         *句子拆分公共方法
         *voaID 需要拆分的新闻
         */
        public void getSentence(string voaID)
        {
            // Downloads the sentence list for one lesson and copies it into the local database.
            // For each of the total entries it sets voa.sentenceNum to total and inserts one
            // voaText row. With total 0 nothing is written, sentenceNum stays 0, and the lesson
            // handlers will call this again on the next visit.
            string url = "http://apps.lessons.example/api/textExamApi.jsp?format=json&voaid=" + voaID;
            string text = HttpUtils.Get(url, System.Text.Encoding.GetEncoding("utf-8"));

            JObject jo = HttpUtils.str_to_json(text);
            Console.WriteLine(jo);

            // total comes from the response's total field, and voatext must hold at least that
            // many entries for the loop's indexing.
            int total = int.Parse(jo["total"].ToString());
            for (int i = 0; i < total; i++)
            {
                string ImgPath = jo["voatext"][i]["ImgPath"].ToString(); //插入数据
                string EndTiming = jo["voatext"][i]["EndTiming"].ToString();
                string ParaId = jo["voatext"][i]["ParaId"].ToString();
                string IdIndex = jo["voatext"][i]["IdIndex"].ToString();
                string sentence_cn = jo["voatext"][i]["sentence_cn"].ToString();
                string ImgWords = jo["voatext"][i]["ImgWords"].ToString();
                string Timing = jo["voatext"][i]["Timing"].ToString();
                string Sentence = jo["voatext"][i]["Sentence"].ToString();

                // The same UPDATE runs once per sentence with the same value. Because it happens
                // before each insert, an exception part-way leaves sentenceNum nonzero with only
                // some sentences stored, and later visits will not call this again.
                string updateSql = "UPDATE voa SET sentenceNum = " + total + " WHERE voaId =" + voaID;
                int updVal = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, updateSql, null);
                System.Console.WriteLine("updVal---" + updVal);

                // The INSERT has no column list, so the value order must match voaText's column
                // order: voaId, paraId, idIndex, Chinese sentence, sentence, image words, image
                // path, timing, end timing. ParaId and IdIndex must parse as long or a
                // FormatException stops the loop; the text fields have single quotes doubled.
                string insertSql = "INSERT INTO voaText VALUES (" + voaID + ", " + long.Parse(ParaId).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + long.Parse(IdIndex).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", '" + sentence_cn.Replace("'", "''") + "', '" + Sentence.Replace("'", "''") + "' , '" + ImgWords.Replace("'", "''") + "', '" + ImgPath.Replace("'", "''") + "', '" + Timing.Replace("'", "''") + "', '" + EndTiming.Replace("'", "''") + "')";
                int insV = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, insertSql, null);
                System.Console.WriteLine("insSql---" + insertSql);


            }


        }


        //配音秀-开始配音
        private void label13_Click(object sender, EventArgs e)
        {
            // label13.Tag works as a three-state switch. "录音" starts recording the current
            // sentence and "配音中" only shows label16. Anything else, including an initial null Tag,
            // resets the session and loads the lesson's first sentence. The whole handler needs a
            // successful login.
            if (login.status.Equals("success"))
            {
            label16.Hide();
            if (label13.Tag != null && label13.Tag.ToString().Equals("录音"))  //开始录音
            {

                label17.Hide();
                label13.Tag = "配音中";
                // list holds sentence start positions. The Contains check keeps one entry per
                // sentence when the same sentence is recorded again.
                if (!list.Contains(start)) list.Add(start);
                // Recording starts before the video is moved and played, and the player is muted
                // so the original audio is not heard over the recording. stopVideoByTime receives
                // the sentence's start and end.
                startRecording();
                label13.Image = Image.FromFile(Application.StartupPath + "/image/luyin.png");
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = start;
                axWindowsMediaPlayer1.Ctlcontrols.play();
                axWindowsMediaPlayer1.settings.mute = true;
                stopVideoByTime(start, end);
                System.Console.WriteLine("start--" + start);
                System.Console.WriteLine("end--" + end);



            }
            else if (label13.Tag != null && label13.Tag.ToString().Equals("配音中"))
            {

                // A click while Tag is "配音中" does not restart anything; it only shows label16.
                label16.Show();

                System.Console.WriteLine("配音中");
             
          

            }
            else
            {
                try  // 清空上一次录制的音频
                {
                    // Old .wav files from the last session are deleted. Any failure, such as a
                    // missing audio folder, is caught and logged so the reset still goes ahead.
                    string[] getFiles = System.IO.Directory.GetFiles(path + "\\audio", "*.wav");
                    foreach (string delAudioPath in getFiles)
                    {
                        System.IO.File.Delete(delAudioPath);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
                // The position list and the three per-sentence dictionaries are emptied together
                // so no earlier recording's data survives into the new session.
                list.Clear();
                dicScore.Clear();
                dicUrl.Clear();
                dicDur.Clear();

                dubPageNow = 1;
                // dubID must already have voaText rows, stored by getSentence from the lesson
                // handlers, because data[0] is read below without a check. The whole result is
                // kept in dubJO for the other handlers.
                string sql = "SELECT * FROM voaText WHERE voaId =" + dubID;
                System.Console.WriteLine("sql---" + sql);
                DataTable dt = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sql, null);
                string jsonStr = sqlitehelper.ToJson(dt, "data");

                JObject joDubStr = HttpUtils.str_to_json(jsonStr);
                Console.WriteLine("jo---" + joDubStr);
                dubJO = joDubStr;
                string yingwen = joDubStr["data"][0]["sentence"].ToString();
                string timing = joDubStr["data"][0]["timing"].ToString();
                string endTiming = joDubStr["data"][0]["endTiming"].ToString();
                newsID = joDubStr["data"][0]["voaId"].ToString();
                paraID = joDubStr["data"][0]["paraId"].ToString();
                idIndex = joDubStr["data"][0]["idIndex"].ToString();

                // The first sentence's timing and endTiming become start and end, and the player
                // is parked paused at start so the first recording click begins from there.
                start = double.Parse(timing);
                end = double.Parse(endTiming);
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = start;
                axWindowsMediaPlayer1.Ctlcontrols.pause();

                label8.Text = yingwen;
                label13.Image = Image.FromFile(Application.StartupPath + "/image/yuyin.png");
                label13.Text = "";
                // Setting Tag to "录音" makes the next click on label13 take the recording branch.
                label13.Tag = "录音";
                label17.Show();

                string selText = "SELECT sentenceNum from voa where voaId=" + dubID + "";

                DataTable dt2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText, null);
                String json1 = sqlitehelper.ToJson(dt2, "data");
                System.Console.WriteLine("selText---" + json1);
                JObject selJson = HttpUtils.str_to_json(json1);
                string sentenceNum = selJson["data"][0]["sentenceNum"].ToString();
                // dubPages is set to the lesson's stored sentence count, and dubPageNow was reset
                // to 1 above, so a new session starts on the first sentence.
                dubPages = int.Parse(sentenceNum);
                label11.Show();
                label12.Show();

                    
                }
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            

        }
    }
}
