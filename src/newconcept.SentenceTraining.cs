/*
 * Runs the sentence-training screen for the lesson whose id is in dubID. label132_Click reads
 * every sentence row of that lesson from SQLite into dubJO, fills the header with the first
 * sentence, and builds one block of rows per sentence, each with its own buttons to listen, record
 * and evaluate, share, and replay. The header buttons (label135 to label138) work on the sentence
 * at dubPageNow, reading dubJO and setting the shared start, end, newsID, paraID, idIndex and
 * audio fields. label132_Click must run before the header handlers, because they index dubJO,
 * which only it sets.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.IO;
using NewConcept.common;
using AxWMPLib;
using System.Runtime.InteropServices;

namespace NewConcept
{
    public partial class newconcept : Form
    {
//课文训练--------------------------------------------------

        //开始训练页面
        private void label132_Click(object sender, EventArgs e)
        {
            // Pauses all three players so no other audio keeps playing over the training page.
            axWindowsMediaPlayer1.Ctlcontrols.pause();//关闭视频
            axWindowsMediaPlayer2.Ctlcontrols.pause();
            axWindowsMediaPlayer3.Ctlcontrols.pause();




            
            // Marks label132 as the active tab in orange and resets the other tab labels to white.
            label10.ForeColor = Color.White;
            label9.ForeColor = Color.White;
            label7.ForeColor = Color.White;
            label61.ForeColor = Color.White;
            label132.ForeColor = Color.Orange;
            panel24.Show();
            panel4.Show();
            panel25.Show();
            
            Console.WriteLine("dubID---" + dubID);
            

            // Single quotes in dubID are doubled so the id stays one SQL string literal, and a
            // null id becomes an empty string.
            string sqlSelText = "SELECT * FROM voaText WHERE voaId ='" + (dubID ?? "").Replace("'", "''") + "'";
            Console.WriteLine("sql---"+sqlSelText);
            // The query result goes from a DataTable to JSON under a "data" key and then into a
            // JObject, so every later read goes through jo["data"][row][column].
            DataTable dtSelText = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sqlSelText, (object[])null);
            string selText = sqlitehelper.ToJson(dtSelText, "data");
            JObject jo = HttpUtils.str_to_json(selText);
            Console.WriteLine("jo---"+jo);
            //句子的中英内容
            dubJO = jo;
            // Row 0 sets up the header's first page: its English and Chinese text, its playback
            // window, and its ids.
            string sen = jo["data"][0]["sentence"].ToString();
            string senCn = jo["data"][0]["sentenceCn"].ToString();
            string startTiming = jo["data"][0]["timing"].ToString();
            string endTiming = jo["data"][0]["endTiming"].ToString();
            newsID = jo["data"][0]["voaId"].ToString();
            paraID = jo["data"][0]["paraId"].ToString();
            idIndex = jo["data"][0]["idIndex"].ToString();

            //执行音频片段播放
            start = double.Parse(startTiming);
            end = double.Parse(endTiming);

            // sentenceNum in the voa table sets the page count. The loop below reads that many
            // rows from voaText, so it expects at least sentenceNum rows there.
            string sqlSelPage = "SELECT sentenceNum from voa where voaId='" + (dubID ?? "").Replace("'", "''") + "'";
            DataTable dtSelPage = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sqlSelPage, (object[])null);
            string selPage = sqlitehelper.ToJson(dtSelPage, "data");
            Console.WriteLine("selText---" + selPage);
            JObject jo2 = HttpUtils.str_to_json(selPage);
            string senNum = jo2["data"][0]["sentenceNum"].ToString();
            dubPages = int.Parse(senNum);
            dubPageNow = 1;
            label139.Text = sen;
            // The header panel is cleared and label139 is put back, which removes any per-word
            // labels left from an earlier evaluation.
            tableLayoutPanel8.Controls.Clear();
            tableLayoutPanel8.Controls.Add(label139);
            // label141 shows the header score. It stays hidden until the header is evaluated.
            label141.Hide();
            label140.Text = senCn;
            label133.Text = "1/" + senNum;
           
            

             
            // Each sentence takes three rows: its English panel, its Chinese label and its button
            // panel. For example, dubPages = 4 adds 12 rows of 35 px to the starting 1.
            tableLayoutPanel9.RowCount = 1;
            for (int i = 0; i < (3 * dubPages); i++)
            {
                Console.WriteLine("tableLayoutPanel9");
                tableLayoutPanel9.RowCount++;
                this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            }//行数更新    

            // The old blocks are removed so that reopening the page does not stack a second copy.
            tableLayoutPanel9.Controls.Clear();
            for (int i=0;i< dubPages;i++)
            {
                string _sen = jo["data"][i]["sentence"].ToString();
        
               
                string _senCn = jo["data"][i]["sentenceCn"].ToString();
                // These locals hide the fields with the same names. Each click handler below
                // captures its own sentence's timing and ids, not the header's.
                double start = double.Parse(jo["data"][i]["timing"].ToString());
                double end= double.Parse(jo["data"][i]["endTiming"].ToString());
   
                string newsID = jo["data"][i]["voaId"].ToString();
                string paraID = jo["data"][i]["paraId"].ToString();
                string idIndex = jo["data"][i]["idIndex"].ToString();
                // Holds the English sentence label. A later evaluation of this row swaps it for
                // colored per-word labels.
                TableLayoutPanel tableLayoutPanelSen = new TableLayoutPanel();
                tableLayoutPanelSen.ColumnCount = 1;
                tableLayoutPanelSen.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                tableLayoutPanelSen.Location = new System.Drawing.Point(3, 3);
                tableLayoutPanelSen.RowCount = 1;
                tableLayoutPanelSen.RowStyles.Add(new System.Windows.Forms.RowStyle());
                tableLayoutPanelSen.AutoSize = true;
                tableLayoutPanelSen.TabIndex = 0;
                Label labelSen = new Label();
                labelSen.AutoSize = true;
                labelSen.BackColor = Color.White;
                labelSen.TextAlign = ContentAlignment.MiddleLeft;
                labelSen.Font = new System.Drawing.Font("楷体", 15F);
                labelSen.Name = i.ToString();
                labelSen.Tag = i;
                // Shows a 1-based number before the text. For example, i = 0 with sentence "Hello"
                // gives "   1.  Hello".
                labelSen.Text = "   " + (i + 1).ToString() + ".  " + _sen;
                labelSen.Anchor = AnchorStyles.Left | AnchorStyles.Bottom; //对齐方式
                tableLayoutPanelSen.Controls.Add(labelSen);
                Label labelSenCn = new Label();
                labelSenCn.Size = new System.Drawing.Size(500, 50);
                labelSenCn.AutoSize = true;
                labelSenCn.BackColor = Color.White;
                labelSenCn.TextAlign = ContentAlignment.MiddleLeft;
                labelSenCn.Font = new System.Drawing.Font("楷体", 15F);
                labelSenCn.Name = i.ToString(); ;
                labelSenCn.Tag = i;
                labelSenCn.Text = "       " + _senCn;

                labelSenCn.Anchor = AnchorStyles.Left |AnchorStyles.Right; //对齐方式

                //之前是tableLayoutPanelSen容器里面有文本，发现调顺序出现bug，于是将tableLayoutPanelSen嵌套一层，在外面建立一个空的容器tableLayoutPanel
                TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
                // Seven fixed 35 px cells, filled in the order controls are added. Two empty
                // placeholders come first, then listen, record and replay. The share icon and
                // score label are added after an evaluation.
                tableLayoutPanel.ColumnCount = 7;//设置列数
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.Location = new System.Drawing.Point(3, 3);
                tableLayoutPanel.Name = "tableLayoutPanel" + i.ToString();
                tableLayoutPanel.RowCount = 1; //设置行数
                tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
                tableLayoutPanel.Size = new System.Drawing.Size(280, 35);//设置大小
                tableLayoutPanel.TabIndex = 0;
                //占位
                Label label3 = new Label();
                Label label2 = new Label();
            

                tableLayoutPanel.Controls.Add(label3);
                tableLayoutPanel.Controls.Add(label2);
                // The listen button. It plays only this sentence's part of axWindowsMediaPlayer1.
                PictureBox picture = new PictureBox();
                picture.Anchor = AnchorStyles.None;
                picture.BackColor = Color.Transparent;
                picture.Size = new System.Drawing.Size(26, 26);
                picture.SizeMode = PictureBoxSizeMode.Zoom;
                picture.TabStop = false;
                picture.Cursor = Cursors.Hand;
                string path1 = Application.StartupPath + "/image/listen.png";
                picture.Image = Image.FromFile(path1);
                tableLayoutPanel.Controls.Add(picture);

                //单句播放
                picture.Click += delegate
                {
                    // Switches to the active icon while the segment plays. The callback passed to
                    // pauseAtEnd restores the idle icon.
                    string path = Application.StartupPath + "/image/listen2.png";
                    picture.Image = Image.FromFile(path);
                    // Unmutes first, so the segment is audible even if the player was left muted.
                    axWindowsMediaPlayer1.settings.mute = false;//取消静音
                    // Once currentPosition passes end, the player pauses and the idle icon comes
                    // back.
                    axWindowsMediaPlayer1.Ctlcontrols.currentPosition = start;
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                    pauseAtEnd(axWindowsMediaPlayer1, end, () =>
                    {
                        string path3 = Application.StartupPath + "/image/listen.png";
                        picture.Image = Image.FromFile(path3);
                    });
                };

                //单句录音
                PictureBox picRec = new PictureBox();
                picRec.Anchor = AnchorStyles.None;
                picRec.BackColor = Color.Transparent;
                picRec.Size = new System.Drawing.Size(30, 30);
                picRec.SizeMode = PictureBoxSizeMode.Zoom;
                picRec.TabStop = false;
                picRec.Cursor = Cursors.Hand;
                string pathRec = Application.StartupPath + "/image/listenRec.png";
                picRec.Image = Image.FromFile(pathRec);
                picRec.Name = "录音";
                tableLayoutPanel.Controls.Add(picRec);
                //为控件增加鼠标点击事件，触发相应的函数
                picRec.Click += delegate
                {
                    // Both branches start with the active icon. The stop branch sets the idle icon
                    // again.
                    string path2 = Application.StartupPath + "/image/listenRec2.png";
                    picRec.Image = Image.FromFile(path2);
                    //录音模式
                    if (picRec.Name == "录音")
                    {
                        Console.WriteLine(picRecOld == picRec);
                        // picShareClose and labelScoreClose hold the share icon and score label
                        // last made by any row. A new recording hides them, so the old result
                        // disappears.
                        if (picShareClose != null)
                        {
                            picShareClose.Hide();
                        }
                        if (labelScoreClose != null)
                        {
                            labelScoreClose.Hide();
                        }
                        
                        Console.WriteLine("开始录音");
                        // Closes any open "movie" device first. Then it opens a new wave recording
                        // with 16-bit, 8000 samples per second, two-channel PCM settings and
                        // starts recording.
                        mciReplacement("close movie");
                        mciReplacement("open new type WAVEAudio alias movie");
                        mciReplacement("set movie bitspersample 16");
                        mciReplacement("set movie samplespersec 8000");
                        mciReplacement("set movie channels 2");
                        mciReplacement("set movie format tag pcm");
                        mciReplacement("record movie");
                        // Flips the state, so the next click runs the stop-and-evaluate branch.
                        picRec.Name = "评测";
                    }
                    else
                        {
                            //停止录音模式
                            picRec.Name = "录音";
                            string path4 = Application.StartupPath + "/image/listenRec.png";
                            picRec.Image = Image.FromFile(path4);
                            Console.WriteLine("关闭录音");
                            Console.WriteLine(newsID);
                            Console.WriteLine(paraID);
                            Console.WriteLine(idIndex);
                            // Copies this row's captured ids into the shared fields, so code that
                            // reads the fields sees the sentence that was just recorded.
                            this.newsID = newsID;
                            this.paraID = paraID;
                            this.idIndex = idIndex;
                            // The file name is voaId_paraId_idIndex.wav in the audio folder under
                            // path. The replay handlers build the same name to find it.
                            audio = path + "\\audio\\" + newsID + "_" + paraID + "_" + idIndex + ".wav";
                            Console.WriteLine(audio);
                            // The order matters: the recording stops, is saved to that file, and
                            // only then is the device closed.
                            mciReplacement("stop movie");
                            mciReplacement("save movie " + audio);
                            mciReplacement("close movie");
                            Console.WriteLine("执行完毕");

                        

                            // Any failure while evaluating, parsing the score or building the
                            // labels lands in the catch block, which shows one failure message.
                            try
                            {
                                //分享图片
                                PictureBox picShare = new PictureBox();
                                picShare.Anchor = AnchorStyles.None;
                                picShare.BackColor = Color.Transparent;
                                picShare.Size = new System.Drawing.Size(28, 28);
                                picShare.SizeMode = PictureBoxSizeMode.Zoom;
                                picShare.TabStop = false;
                                picShare.Cursor = Cursors.Hand;
                                string pathShare = Application.StartupPath + "/image/listenShare.png";
                                picShare.Image = Image.FromFile(pathShare);
                                tableLayoutPanel.Controls.Add(picShare);
                                picShareClose=picShare;
                                //点击分享
                                //分享链接
                                picShare.Click += delegate
                                {
                                    string path6 = Application.StartupPath + "/image/listenShare2.png";
                                    picShare.Image = Image.FromFile(path6);
                                    // The request carries the user's id and name, the lesson id,
                                    // paraID in the idIndex parameter, and the fields shareScore
                                    // and shareUrl.
                                    string share_url = "http://voa.learning.example/voa/UnicomApi?" +
                                                      "platform=android&format=json&protocol=60003&" +
                                                      "topic=concept&" +
                                                      "userid=" + login.uid + "&" +
                                                      "username=" + login.username + "&" +
                                                      "voaid=" + newsID + "&" +
                                                      "idIndex=" + paraID + "&" +
                                                      "score=" + shareScore + "&" +
                                                      "shuoshuotype=2&" +
                                                      "content=" + shareUrl;
                                    Console.WriteLine("share_url-----" + share_url);
                                    Console.WriteLine("picShare---"+picShare.Name);
                                    
                                    String jsonStr = HttpUtils.Get(share_url, Encoding.GetEncoding("utf-8"));

                                    try
                                    {
                                        JObject _jo = HttpUtils.str_to_json(jsonStr);
                                        // Success is shown only when Message is "OK". If the reply
                                        // can't be parsed or has no Message, the catch shows the
                                        // network failure message. Any other Message value shows
                                        // nothing.
                                        if (_jo["Message"].ToString() == "OK")
                                        {
                                            MessageBox.Show("已经成功发布到排行榜", "系统提示");
                                        }
                                    }
                                    catch
                                    {
                                        MessageBox.Show("发布失败，请检查网络设置！", "系统提示");
                                    }



                                };
                                //显示单句评测得分
                                Label labelScore=new Label();
                                labelScore.AutoSize = true;
                                
                                labelScore.BackColor = Color.White;
                                labelScore.TextAlign = ContentAlignment.MiddleCenter;
                                labelScore.Font = new System.Drawing.Font("楷体", 13F);
                                labelScore.ForeColor = Color.Orange;
                                labelScore.Name = i.ToString();
                                labelScore.Anchor = AnchorStyles.Left | AnchorStyles.Right; //对齐方式
                                tableLayoutPanel.Controls.Add(labelScore);
                                labelScoreClose = labelScore;
                                // Evaluates the saved recording against this row's English text.
                                // The reply is read for data.total_score, sentence, word_count and
                                // words[].
                                JObject jo1 = Speech_Evaluation3(audio, _sen);
                                // Keeps one decimal of total_score and multiplies it by 20. For
                                // example, "3.456" gives IndexOf('.') = 1, then Substring(0, 3) =
                                // "3.4", and 3.4 × 20 = 68, shown with the suffix "分".
                                labelScore.Text = (double.Parse(jo1["data"]["total_score"].ToString().Substring(0, jo1["data"]["total_score"].ToString().IndexOf('.') + 2)) * 20).ToString() + "分";

                                int senLength = jo1["data"]["sentence"].ToString().Length;
                                int wordNums = int.Parse(jo1["data"]["word_count"].ToString());
                                Label[] labelWords = new Label[wordNums];
                                //每次进来重新清空里面控件，再重新增加（第二次评测里面控件会累加）
                                tableLayoutPanelSen.Controls.Clear();
                                // One column more than the word count, because a number label
                                // comes before the words.
                                tableLayoutPanelSen.ColumnCount = wordNums + 1;



                                Console.WriteLine("wordNums---" + wordNums);
                                Label labelSenNum = new Label();
                                labelSenNum.AutoSize = true;
                                labelSenNum.TextAlign = ContentAlignment.MiddleCenter;
                                labelSenNum.Font = new System.Drawing.Font("楷体", 15F);
                                // The prefix uses paraID, not the 1-based row number shown before
                                // the evaluation.
                                labelSenNum.Text = "   " + paraID + ".";
                                tableLayoutPanelSen.Controls.Add(labelSenNum);
                                for (int j = 0; j < wordNums; j++)
                                {
                                    labelWords[j] = new Label();
                                    labelWords[j].TextAlign = ContentAlignment.MiddleCenter;
                                    labelWords[j].Font = new System.Drawing.Font("楷体", 15F);
                                    labelWords[j].AutoSize = true;
                                    string score = jo1["data"]["words"][j]["score"].ToString();
                                    // Word colors: a score under 1 is red, over 2.5 is green, and
                                    // anything else is black. For example, 0.8 is red, 2.5 is
                                    // black and 3 is green.
                                    if (double.Parse(score) < 1)
                                    {
                                        labelWords[j].ForeColor = Color.Red;
                                        labelWords[j].Text = jo1["data"]["words"][j]["content"].ToString();
                                    }
                                    else if (double.Parse(score) > 2.5)
                                    {
                                        labelWords[j].ForeColor = Color.Green;
                                        labelWords[j].Text = jo1["data"]["words"][j]["content"].ToString();
                                    }
                                    else
                                    {
                                        labelWords[j].ForeColor = Color.Black;
                                        labelWords[j].Text = jo1["data"]["words"][j]["content"].ToString();
                                    }
                                    tableLayoutPanelSen.Controls.Add(labelWords[j]);
                                }

                            }
                            catch (Exception e1)
                            {
                                Console.WriteLine(e1);
                                MessageBox.Show("评测失败！");
                            }





                        }


                };



                //回听


                PictureBox picReplay = new PictureBox();
                picReplay.Anchor = AnchorStyles.None;
                picReplay.BackColor = Color.Transparent;
                picReplay.Size = new System.Drawing.Size(30, 30);
                picReplay.SizeMode = PictureBoxSizeMode.Zoom;
                picReplay.TabStop = false;
                picReplay.Cursor = Cursors.Hand;
                string path5 = Application.StartupPath + "/image/listenReplay.png";
                picReplay.Image = Image.FromFile(path5);
                tableLayoutPanel.Controls.Add(picReplay);


                //为控件增加鼠标点击事件，触发相应的函数

                picReplay.Click += delegate
                {
                    //曾经的回听
                    picReplayFather = picReplay;
                    string path6 = Application.StartupPath + "/image/listenReplay2.png";
                    picReplay.Image = Image.FromFile(path6);
                    //当前本地文件夹的文件
                    string file = path + "\\audio\\" + newsID + "_" + paraID + "_" + idIndex + ".wav";
                    Console.WriteLine("file---" + file);

                    //服务器的文件
                    string url1= "http://ai.learning.example/management/getVoaTestRecord.jsp?userId="+login.uid+"&newstype=juniorEnglish&newsid="+newsID;
                    // Offline, or with no size in the reply, the server lists nothing.
                    string jsonStr1 = "";
                    try
                    {
                        // A WebException is only logged. jsonStr1 stays empty and the ?. checks
                        // below give a size of 0.
                        jsonStr1 = HttpUtils.Get(url1, Encoding.GetEncoding("utf-8"));
                    }
                    catch (System.Net.WebException ex)
                    {
                        Console.WriteLine(ex);
                    }
                    JObject jo1 = HttpUtils.str_to_json(jsonStr1);
                    Console.WriteLine("jo---" + jo1);
                    Console.WriteLine("size---" + jo1?["size"]);
                    // A missing "size" casts to a null int and becomes 0, so the loop is skipped.
                    int size = (int?)jo1?["size"] ?? 0;
                    bool findSuccess = false;
                    string aUrl = null;
                    for (int j = 0; j < size; j++)
                    {
                        Console.WriteLine("paraID---"+paraID);
                        // The first server record whose paraid equals this row's paraID is used.
                        if(jo1["data"][j]["paraid"].ToString().Equals(paraID))
                        {
                            findSuccess = true;
                            aUrl = "http://userspeech.learning.example/voa/" + jo1["data"][j]["url"];
                            Console.WriteLine("audioUrl---" + aUrl);
                            break;
                        }
                    }
                    // The server copy comes first. If there is none, the local file is used. If
                    // neither exists, the idle icon comes back and the user is told to evaluate
                    // first.
                    if (findSuccess)
                    {
                        axWindowsMediaPlayer2.Ctlcontrols.pause();
                        axWindowsMediaPlayer2.URL = aUrl;
                        axWindowsMediaPlayer2.Ctlcontrols.play();
                    }
                    else
                    {
                        if (File.Exists(file))
                        {
                            axWindowsMediaPlayer2.Ctlcontrols.pause();
                            axWindowsMediaPlayer2.URL = file;
                            axWindowsMediaPlayer2.Ctlcontrols.play();

                        }
                        else
                        {
                            string path4 = Application.StartupPath + "/image/listenReplay.png";
                            picReplay.Image = Image.FromFile(path4);
                            MessageBox.Show("请先进行评测！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                };
                


                // Adds the three controls of this sentence in the same order the rows were counted
                // above.
                tableLayoutPanel9.Controls.Add(tableLayoutPanelSen);
                tableLayoutPanel9.Controls.Add(labelSenCn);
                tableLayoutPanel9.Controls.Add(tableLayoutPanel);
                
            }
            Console.WriteLine("height---" + tableLayoutPanel9.Height);
            Console.WriteLine("rowCount---" + tableLayoutPanel9.RowCount);
                
           
            




          
    }



      
       //在播放

        private void label136_Click(object sender, EventArgs e)
        {
            // Plays the header sentence's window from start.
            axWindowsMediaPlayer1.settings.mute = false;//取消静音
            axWindowsMediaPlayer1.Ctlcontrols.currentPosition = start;
            axWindowsMediaPlayer1.Ctlcontrols.play();
            // Pauses once currentPosition passes the current page's end time.
            pauseAtEnd(axWindowsMediaPlayer1, end, null);
            Console.WriteLine("start--" + start);
            Console.WriteLine("end--" + end);
        }

       

        //开始评测
        private void label135_Click(object sender, EventArgs e)
        {
            // label135's own text is the toggle state. "录音" starts a recording, and any other text
            // stops it and evaluates.
            if (label135.Text == "录音")
            {
                //开始录音
                Console.WriteLine("开始录音");
                // Sets the wave options first. It then closes any open "movie" device, opens a new
                // one and starts recording.
                mciReplacement("set wave bitpersample 128");
                mciReplacement("set wave samplespersec 8000");
                mciReplacement("set wave channels 2");
                mciReplacement("set wave format tag pcm");
                mciReplacement("close movie");
                mciReplacement("open new type WAVEAudio alias movie");
                mciReplacement("record movie");
                // The red "评测" shows that recording is running and that the next click evaluates.
                // An old header score is hidden.
                label135.Text = "评测";
                label135.ForeColor = Color.Red;
                label141.Hide();
            }
            else
            {
                //关闭录音
                label135.Text = "录音";
                label135.ForeColor = Color.Black;
                // The header records the sentence on its page, whatever row was recorded last.
                newsID = dubJO["data"][dubPageNow - 1]["voaId"].ToString();
                paraID = dubJO["data"][dubPageNow - 1]["paraId"].ToString();
                idIndex = dubJO["data"][dubPageNow - 1]["idIndex"].ToString();
                Console.WriteLine("关闭录音");
                Console.WriteLine(newsID);
                Console.WriteLine(paraID);
                Console.WriteLine(idIndex);
                // Saved under the same voaId_paraId_idIndex.wav name as the row buttons use, so a
                // header recording and that sentence's row recording share one file.
                audio = path + "\\audio\\" + newsID + "_" + paraID + "_" + idIndex + ".wav";
                Console.WriteLine(audio);
                // Stops, saves and closes, in that order, before the file is evaluated.
                mciReplacement("stop movie");
                mciReplacement("save movie " + audio);
                mciReplacement("close movie");
                Console.WriteLine("执行完毕");

                try
                {
                    //输出整句评分

                    JObject jo = Speech_Evaluation3(audio, label139.Text);
                    // Uses the same score rule as the rows: one decimal kept, times 20.
                    label141.Text = "当前评测成绩为：" + (double.Parse(jo["data"]["total_score"].ToString().Substring(0, jo["data"]["total_score"].ToString().IndexOf('.') + 2)) * 20).ToString() + "分";
                    label141.Show();

                    Console.WriteLine("当前句子长度" + jo["data"]["sentence"].ToString().Length);
                    Console.WriteLine("当前单词个数" + jo["data"]["word_count"].ToString());
                    Console.WriteLine("第一个单词" + jo["data"]["words"][0]["content"].ToString());
                    Console.WriteLine("第一个单词得分" + jo["data"]["words"][0]["score"].ToString());

                    int senLength = jo["data"]["sentence"].ToString().Length;
                    int wordNums = int.Parse(jo["data"]["word_count"].ToString());
                    Label[] labelWords = new Label[wordNums];
                    //每次进来重新清空里面控件，再重新增加（第二次评测里面控件会累加）
                    tableLayoutPanel8.Controls.Clear();
                    tableLayoutPanel8.ColumnCount = wordNums;
                    Console.WriteLine("wordNums---" + wordNums);
                    Console.WriteLine("tableLayoutPanel8---" + tableLayoutPanel8.Size.Width);
                    for (int i = 0; i < wordNums; i++)
                    {
                        labelWords[i] = new Label();
                        labelWords[i].TextAlign = ContentAlignment.MiddleCenter;
                        labelWords[i].Font = new System.Drawing.Font("楷体", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                        labelWords[i].AutoSize = true;
                        string score = jo["data"]["words"][i]["score"].ToString();
                        // Uses the same thresholds as the rows: under 1 is red, over 2.5 is green,
                        // otherwise black.
                        if (double.Parse(score) < 1)
                        {
                            labelWords[i].ForeColor = Color.Red;
                            labelWords[i].Text = jo["data"]["words"][i]["content"].ToString();
                        }
                        else if (double.Parse(score) > 2.5)
                        {
                            labelWords[i].ForeColor = Color.Green;
                            labelWords[i].Text = jo["data"]["words"][i]["content"].ToString();
                        }
                        else
                        {
                            labelWords[i].ForeColor = Color.Black;
                            labelWords[i].Text = jo["data"]["words"][i]["content"].ToString();
                        }
                        tableLayoutPanel8.Controls.Add(labelWords[i]);
                    }

                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1);
                    MessageBox.Show("评测失败！");
                }
            }
        }
        //回听
        private void label134_Click(object sender, EventArgs e)
        {
            Console.WriteLine("audio---" + audio);
            Console.WriteLine("dubID---" + dubID);
            Console.WriteLine("dubPageNow---" + dubPageNow);
            // The header's own sentence, as label135 saved its recording.
            JToken sentence = dubJO["data"][dubPageNow - 1];
            // dubPageNow is 1-based, so the row index is dubPageNow - 1. The file name matches the
            // one label135 saves.
            string file = path + "\\audio\\" + sentence["voaId"] + "_" + sentence["paraId"] + "_" + sentence["idIndex"] + ".wav";
            Console.WriteLine("file---" + file);
            if (File.Exists(file))
            {
                // Marks label134 red while playing.
                label134.ForeColor = Color.Red;
                axWindowsMediaPlayer2.Ctlcontrols.pause();
                axWindowsMediaPlayer2.URL = file;
                axWindowsMediaPlayer2.Ctlcontrols.play();

            }
            else
            {
                MessageBox.Show("请先进行评测！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            }
        }
        //上一页
        private void label137_Click(object sender, EventArgs e)
        {
            if (dubPageNow == 1)
            {
                MessageBox.Show("前边没有数据了!");
            }
            else
            {
                // Hides the old score, because the header now shows another sentence.
                label141.Hide();
                dubPageNow--;
                Console.WriteLine(dubPageNow);
                //更新句子内容
                string sen = dubJO["data"][dubPageNow - 1]["sentence"].ToString();
                string sen_cn = dubJO["data"][dubPageNow - 1]["sentenceCn"].ToString();
                string startTiming = dubJO["data"][dubPageNow - 1]["timing"].ToString();
                string endTiming = dubJO["data"][dubPageNow - 1]["endTiming"].ToString();
                // Points the shared ids and the start and end window at the new page, so listen,
                // record and replay in the header act on it.
                newsID = dubJO["data"][dubPageNow - 1]["voaId"].ToString();
                paraID = dubJO["data"][dubPageNow - 1]["paraId"].ToString();
                idIndex = dubJO["data"][dubPageNow - 1]["idIndex"].ToString();
                //执行音频片段播放
                start = double.Parse(startTiming);
                end = double.Parse(endTiming);

                label139.Text = sen;
                // Removes any word labels from an earlier evaluation and shows the plain sentence
                // again.
                tableLayoutPanel8.Controls.Clear();
                tableLayoutPanel8.Controls.Add(label139);
                label140.Text = sen_cn;
                // Shows the page counter. For example, moving from page 3 of 5 gives "2/5".
                label133.Text = dubPageNow.ToString() + "/" + dubPages.ToString();
            }
        }
        //下一页
        private void label138_Click(object sender, EventArgs e)
        {
            if (dubPageNow == dubPages)
            {
                Console.WriteLine("dubPages---" + dubPages);
                Console.WriteLine("dubPageNow---" + dubPageNow);
                MessageBox.Show("后边没有数据了!");
            }
            else
            {
                label141.Hide();
                dubPageNow++;
                Console.WriteLine(dubPageNow);
                //更新句子内容
                string sen = dubJO["data"][dubPageNow - 1]["sentence"].ToString();
                string sen_cn = dubJO["data"][dubPageNow - 1]["sentenceCn"].ToString();
                string startTiming = dubJO["data"][dubPageNow - 1]["timing"].ToString();
                string endTiming = dubJO["data"][dubPageNow - 1]["endTiming"].ToString();
                // Same sync as the previous-page handler: ids, timing and text from row dubPageNow
                // - 1.
                newsID = dubJO["data"][dubPageNow - 1]["voaId"].ToString();
                paraID = dubJO["data"][dubPageNow - 1]["paraId"].ToString();
                idIndex = dubJO["data"][dubPageNow - 1]["idIndex"].ToString();
                //执行音频片段播放
                start = double.Parse(startTiming);
                end = double.Parse(endTiming);

                label139.Text = sen;
                tableLayoutPanel8.Controls.Clear();
                tableLayoutPanel8.Controls.Add(label139);
                label140.Text = sen_cn;
                label133.Text = dubPageNow.ToString() + "/" + dubPages.ToString();
            }
          
            

        }
        /// <summary>
        /// When axWindowsMediaPlayer2 reports newState 1, which Windows Media Player uses for
        /// Stopped, the row replay icon clicked last gets its idle image back.
        /// </summary>
        private void axWindowsMediaPlayer2_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            Console.WriteLine("axWindowsMediaPlayer2_PlayStateChange");
            if (e.newState == 1)
            {

                    string path = Application.StartupPath + "/image/listenReplay.png";
                    // picReplayFather stays null until a row's replay button has been clicked.
                    if (picReplayFather != null)
                    {
                        picReplayFather.Image = Image.FromFile(path);
                    }
            }

        }
    }
}
