/*
 * Drives the form's word study: a paged word list, a flash-card viewer, sentence recording with a
 * remote score, and a four-choice word challenge. showWord reads one unit's words from SQLite in
 * pages of ten, and label73_Click and label71_Click step through them using the shared
 * wordPageNow. label27_Click opens the card view on the first entry of jooWords and binds
 * lableNext1..5, which label35_Click (next), label34_Click (previous) and the 3-second autoplay
 * timer then write through. label82_Click records path\1.wav, gets a score from Speech_Evaluation2
 * and colours each word. label29_Click and randomExp build the challenge questions, tracking
 * countWord and trueNums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NewConcept.common;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace NewConcept
{
    public partial class newconcept : Form
    {
        /// <summary>
        /// 显示每关单词
        /// </summary>
        private void showWord(int pageNow)
        {
            wordPageNow = pageNow;
            //当前页第一个单词位置：（wordPageNow-1）*10
            string sel = "SELECT * FROM talk_show_words WHERE book_id = "+series+" AND unit_id = " + unitID + " LIMIT " + (wordPageNow - 1) * 10 + ",10";
            Console.WriteLine(sel);
            // The offset comes from the page asked for, kept in wordPageNow for both pager
            // handlers. Page 3 gives LIMIT 20,10, i.e. rows 21 to 30.
            DataTable data = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sel, null);
            // Rows go through ToJson under the key "data" and are parsed back, so every column is
            // read as jooUnitWords["data"][i][column] in the rest of the loop.
            String json = sqlitehelper.ToJson(data, "data");
            JObject jooUnitWords = HttpUtils.str_to_json(json);
            int nums = data.Rows.Count;
            // fillCount receives the number of rows on this page, 0 to 10; the last page can be
            // short.
            fillCount = nums;
            // Clearing first drops the previous page's labels, so the panel holds only this page's
            // rows.
            tableLayoutPanel14.Controls.Clear();
            // Removing before adding leaves one CellPaint subscription however many times showWord
            // runs; a bare += would add one more call of the painter on every page change.
            tableLayoutPanel14.CellPaint -= new TableLayoutCellPaintEventHandler(tableLayoutPanel14_CellPaint);
            tableLayoutPanel14.CellPaint += new TableLayoutCellPaintEventHandler(tableLayoutPanel14_CellPaint);
            // Each row adds three labels in the order word, pronunciation, definition, so the
            // panel fills them one after another in that order.
            for (int i = 0; i < nums; i++)
            {
                Label labelword = new System.Windows.Forms.Label();
                labelword.Anchor = System.Windows.Forms.AnchorStyles.None;
                labelword.AutoSize = false;
                labelword.Font = new System.Drawing.Font("楷体", 14.25F);
                labelword.BackColor = System.Drawing.Color.Transparent;
                labelword.Size = new System.Drawing.Size(270, 50);
                labelword.TabIndex = 0;
                labelword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                labelword.Name = (string)jooUnitWords["data"][i]["word"];
                // The shown number is the word's position in the whole unit, not on the page. On
                // page 2 the first row (i = 0) gets "11.".
                labelword.Text = ((wordPageNow - 1) * 10 + i+1).ToString()+"." + jooUnitWords["data"][i]["word"];
                tableLayoutPanel14.Controls.Add(labelword);
                //红色--字体标记
                int bid = (wordPageNow - 1) * 10 + i+1;
                String selText = "SELECT score FROM word_break WHERE testId = "+bid +" AND lesson = " + series+" AND lessonId = "+unitID;
                DataTable dataText = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selText, null);
                String newsText = sqlitehelper.ToJson(dataText, "data");
                Console.WriteLine("selText---" + newsText);
                JObject jooText = HttpUtils.str_to_json(newsText);
                Console.WriteLine(jooText["data"].ToString().Length);
                // An empty JArray prints as "[]", which is two characters long, so a word with no
                // stored result is skipped. Only a first result whose score is 0 turns the word
                // red.
                if (jooText["data"].ToString().Length != 2 && (int)jooText["data"][0]["score"] == 0)
                {
                    labelword.ForeColor = Color.Red;
                }
                //发音
                Label labelPron = new System.Windows.Forms.Label();
                labelPron.Anchor = System.Windows.Forms.AnchorStyles.None;
                labelPron.AutoSize = false;
                labelPron.Font = new System.Drawing.Font("楷体", 14.25F );
                labelPron.BackColor = System.Drawing.Color.Transparent;
                labelPron.Size = new System.Drawing.Size(235, 50);
                labelPron.TabIndex = 0;
                labelPron.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // pron is stored URL-encoded and is decoded with UTF-8 for display, while Name
                // keeps the encoded form.
                String str = HttpUtility.UrlDecode((string)jooUnitWords["data"][i]["pron"], System.Text.Encoding.UTF8);
                Console.WriteLine("str---" + str);
                labelPron.Name = (string)jooUnitWords["data"][i]["pron"];
                // An empty pronunciation shows nothing rather than a bare "[]".
                if (str.Length == 0)
                {
                    labelPron.Text = "";
                }
                else
                {
                    labelPron.Text = "[" + str + "]";
                }
                tableLayoutPanel14.Controls.Add(labelPron);

                //翻译
                Label labelDef = new System.Windows.Forms.Label();
                labelDef.Anchor = System.Windows.Forms.AnchorStyles.None;
                labelDef.AutoSize = false;
                labelDef.Font = new System.Drawing.Font("楷体", 14F);
                labelDef.BackColor = System.Drawing.Color.Transparent;
                labelDef.Size = new System.Drawing.Size(235, 50);
                labelDef.Image = Image.FromFile(Application.StartupPath + "/image/fanyi.png");
                labelDef.ImageAlign = ContentAlignment.MiddleRight;
                labelDef.TabIndex = 0;
                labelDef.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                // The definition text goes only into Name, not Text; the label shows the icon, and
                // a click goes to label32_Click.
                labelDef.Click += new EventHandler(label32_Click);
                labelDef.Cursor = Cursors.Hand;
                Console.WriteLine(labelDef);
                labelDef.Name = (string)jooUnitWords["data"][i]["def"];
                tableLayoutPanel14.Controls.Add(labelDef);
            }
        }
        /// <summary>
        /// Next-page handler. wordPages is the page total, held outside this method. On the last
        /// page the user sees "no more data" and the next button is hidden. Otherwise the previous
        /// button is shown again, since it may have been hidden on page 1.
        /// </summary>
        private void label73_Click(object sender, EventArgs e)
        {
            if (wordPageNow == wordPages)
            {
                MessageBox.Show("没有数据了!");
                label73.Hide();
            }
            else
            {
                label71.Show();
                wordPageNow++;
                showWord(wordPageNow);
               
               
            }
        }

        /// <summary>
        /// Previous-page handler, mirroring label73_Click. Page 1 is the floor: it hides the
        /// previous button, and any other page shows the next button again and loads the page
        /// before.
        /// </summary>
        private void label71_Click(object sender, EventArgs e)
        {
            if (wordPageNow == 1)
            {
                MessageBox.Show("没有数据了!");
                label71.Hide();
            }
            else
            {
                label73.Show();
                wordPageNow--;
                showWord(wordPageNow);
            }
        }
        /// <summary>
        /// 单词播放发音
        /// </summary>
        private void label33_Click(object sender, EventArgs e)
        {
            // The sender's Name carries the word: label27_Click, label35_Click and label34_Click
            // keep label75.Name set to the word on the current card.
            Label label = (Label)sender;
            string url = "http://word.dictionary-service.example/words/apiWord.jsp?q="+label.Name;
            // The lookup reply is turned into JSON by HttpUtils.XmlWebToJson, and data.audio is
            // used as the media URL to play.
            JObject joo = HttpUtils.XmlWebToJson(url);
            string word_audio = (string)joo["data"]["audio"];
            Console.WriteLine(joo["data"]["audio"]);
            this.axWindowsMediaPlayer2.URL = word_audio;
            // play() is called explicitly, so this playback does not rely on autoStart.
            this.axWindowsMediaPlayer2.Ctlcontrols.play();
            this.axWindowsMediaPlayer2.settings.autoStart = false;
        }
        
        /// <summary>
        /// 闯关和复习 进入背单词页面
        /// </summary>

        private void label27_Click(object sender, EventArgs e)
        {
            // Entry into card study. jooWords must already hold at least one row and jooNums its
            // count, because index 0 is read at once.
            Console.WriteLine(jooWords);
            Console.WriteLine(jooNums);
            this.tableLayoutPanel16.Hide();
            this.panel9.Show();
            // currentPage is the 1-based position of the card shown, so 1 means
            // jooWords["data"][0], and the counter reads "1/jooNums".
            this.label36.Text = "1/" + jooNums;
            label42.Hide();
            label91.Hide();
            currentPage = 1;
            
            label74.Name = (string)jooWords["data"][0]["word"];
            label74.Text = (string)jooWords["data"][0]["word"];
            // lableNext1..5 are aliases of the card labels. The next and previous handlers write
            // only through them, and they are assigned only here, so this handler must run before
            // label35_Click or label34_Click.
            this.lableNext1 = this.label74;
           
            label75.Name = (string)jooWords["data"][0]["word"];
            // Unsubscribing before subscribing keeps exactly one audio handler on label75 across
            // repeated entries into the card view.
            label75.Click -= new EventHandler(label33_Click);
            label75.Click += new EventHandler(label33_Click);
            
            string str = HttpUtility.UrlDecode((string)jooWords["data"][0]["pron"], System.Text.Encoding.UTF8);
            // As in showWord, Name keeps the encoded pronunciation and Text shows the decoded form
            // in brackets.
            label76.Name = (string)jooWords["data"][0]["pron"];
            if (str.Length == 0)
            {
                label76.Text = "";
            }
            else
            {
                label76.Text = "[" + str + "]";
            }
            this.lableNext2 = this.label76;
            
            label77.Name = (string)jooWords["data"][0]["def"];
            label77.Text = (string)jooWords["data"][0]["def"];
            this.lableNext3 = this.label77;
           
            label79.Name = (string)jooWords["data"][0]["Sentence"];
            label79.Text = (string)jooWords["data"][0]["Sentence"];
            label80.Name = (string)jooWords["data"][0]["Sentence_cn"];
            label80.Text = (string)jooWords["data"][0]["Sentence_cn"];
            this.lableNext4 = this.label79;
            this.lableNext5 = this.label80;
          
            //判断是否已经收藏
            string sel = "SELECT COUNT(1) AS num FROM newword WHERE word = @word";
            Console.WriteLine(sel);
            DataTable data = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sel, new SQLiteParameter[] { new SQLiteParameter("@word", (string)jooWords["data"][0]["word"]) });
            String newJson = sqlitehelper.ToJson(data, "data");
            JObject jooj = HttpUtils.str_to_json(newJson);
            Console.WriteLine(jooj);
            int num = (int)jooj["data"][0]["num"];
            if (num == 0)
            {
                label43.Name = "收藏";
                label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc1.png");
            }
            else
            {
                label43.Name = "取消收藏";
                label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc2.png");
            }

        }

        /// <summary>
        /// 背单词界面上一个和下一个
        /// </summary>

        private void label35_Click(object sender, EventArgs e)
        {
            // Next-card handler, which is also the target of the autoplay timer's Elapsed event.
            // It first clears the last evaluation: the replay button and word-score panel are
            // hidden and the plain sentence label79 is shown.
            label83.Hide();
            tableLayoutPanel15.Hide();
            label79.Show();
            // On the last card with an autoplay timer created, the timer stops and the play button
            // returns to its idle Name and image, which label44_0_Click tests. If no timer was
            // ever made, the last card does nothing here, and the block below is skipped too.
            if (currentPage == jooNums && timeNext!=null)
            {
                timeNext.Stop();
                label44_0.Name = "label44_0";
                label44_0.Image = Image.FromFile(Application.StartupPath + "/image/bf1_gaitubao_75x25.png");
                MessageBox.Show("没有数据了!");
               
            }

            label42.Hide();
            // Because currentPage is 1-based, jooWords["data"][currentPage] is the next word.
            // Example: currentPage 1 shows index 0; this loads index 1, then increments to 2 and
            // shows "2/jooNums".
            if (currentPage < jooNums)
            {
                Console.WriteLine(currentPage);
                lableNext1.Text = (string)jooWords["data"][currentPage]["word"];
                string str = HttpUtility.UrlDecode((string)jooWords["data"][currentPage]["pron"], System.Text.Encoding.UTF8);
                if (str.Length == 0)
                {
                    lableNext2.Text = "";
                }
                else
                {
                    lableNext2.Text = "[" + str + "]";
                }
                lableNext3.Text = (string)jooWords["data"][currentPage]["def"];
                lableNext4.Text = (string)jooWords["data"][currentPage]["Sentence"];
                lableNext5.Text = (string)jooWords["data"][currentPage]["Sentence_cn"];
                label75.Name = (string)jooWords["data"][currentPage]["word"];
                
                string sel = "SELECT COUNT(1) AS num FROM newword WHERE word = @word";
                Console.WriteLine(sel);
                DataTable data = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sel, new SQLiteParameter[] { new SQLiteParameter("@word", (string)jooWords["data"][currentPage]["word"]) });
                String newJson = sqlitehelper.ToJson(data, "data");
                JObject jooj = HttpUtils.str_to_json(newJson);
                int num = (int)jooj["data"][0]["num"];
                // The old favourite image is disposed before a new one is loaded from file, so
                // each card change releases the previous bitmap.
                if (label43.Image != null) label43.Image.Dispose();
                if (num == 0)
                {
                    label43.Name = "收藏";
                    label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc1.png");
                }
                else
                {
                    label43.Name = "取消收藏";
                    label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc2.png");
                }
                currentPage++;
               
                this.label36.Text = currentPage + "/" + jooNums;
            }
        }
        /// <summary>
        /// 上一个
        /// </summary>
        private void label34_Click(object sender, EventArgs e)
        {
            this.label42.Hide();
            this.tableLayoutPanel15.Hide();
            label79.Show();
            label83.Hide();
            Console.WriteLine(currentPage);
            // Only cards 2..jooNums can go back. The counter is decremented first, then index
            // currentPage-1 is shown. Example: from card 3 it becomes 2 and shows
            // jooWords["data"][1].
            if ((1 < currentPage) & (currentPage <= jooNums))
            {
                currentPage--;
                lableNext1.Text = (string)jooWords["data"][currentPage-1]["word"];
                string str = HttpUtility.UrlDecode((string)jooWords["data"][currentPage-1]["pron"], System.Text.Encoding.UTF8);
                if (str.Length == 0)
                {
                    lableNext2.Text = "";
                }
                else
                {
                    lableNext2.Text = "[" + str + "]";
                }
                lableNext3.Text = (string)jooWords["data"][currentPage-1]["def"];
                lableNext4.Text = (string)jooWords["data"][currentPage-1]["Sentence"];
                lableNext5.Text = (string)jooWords["data"][currentPage-1]["Sentence_cn"];
                label75.Name= (string)jooWords["data"][currentPage-1]["word"];
                this.label36.Text = currentPage + "/" + jooNums;
                string sel = "SELECT COUNT(1) AS num FROM newword WHERE word = @word";
                Console.WriteLine(sel);
                DataTable data = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sel, new SQLiteParameter[] { new SQLiteParameter("@word", (string)jooWords["data"][currentPage-1]["word"]) });
                String newJson = sqlitehelper.ToJson(data, "data");
                JObject jooj = HttpUtils.str_to_json(newJson);
                int num = (int)jooj["data"][0]["num"];
                if (label43.Image != null) label43.Image.Dispose();
                if (num == 0)
                {
                    label43.Name = "收藏";
                    label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc1.png");
                }
                else
                {
                    label43.Name = "取消收藏";
                    label43.Image = Image.FromFile(Application.StartupPath + "/image/wsc2.png");
                }

            }
            else
            {
                MessageBox.Show("没有数据了!");
            }
        }

        /// <summary>
        /// 自动播放按钮
        /// </summary>
        private void label44_0_Click(object sender, EventArgs e)
        {
            // The button's Name is its state: "label44_0" means autoplay is off and "label44_1"
            // means it is on.
            if (label44_0.Name == "label44_0")
            {
                label44_0.Image = Image.FromFile(Application.StartupPath + "/image/bf2_gaitubao_75x25.png");
                label44_0.Name = "label44_1";
                // A new timer is made on each start and kept in timeNext, so label35_Click and the
                // else branch below can stop it.
                System.Timers.Timer t = new System.Timers.Timer();
                timeNext = t;//实例化Timer类，设置间隔时间为3000毫秒（即3秒）；   
                t.Interval = 3000;
                t.AutoReset = true;   //设置是否执行System.Timers.Timer.Elapsed事件   
                // SynchronizingObject = this raises Elapsed on the form's UI thread, so
                // label35_Click can touch controls. It gets the timer as sender and ignores the
                // arguments.
                t.SynchronizingObject = this;
               
                // The handler is attached after enabling, which is still in time because the first
                // tick comes 3000 ms later.
                t.Enabled = true;
                t.Elapsed += new System.Timers.ElapsedEventHandler(label35_Click);
            }
            else
            {
                label44_0.Name = "label44_0";
                label44_0.Image = Image.FromFile(Application.StartupPath + "/image/bf1_gaitubao_75x25.png");
                 // Stopping leaves timeNext non-null, so label35_Click's last-card check still
                 // sees the old timer.
                 timeNext.Stop();
            }
            
        }

        /// <summary>
        /// 关闭背单词界面
        /// </summary>

        private void label32_Click_1(object sender, EventArgs e)
        {
            // Autoplay stops with the cards it turns.
            if (label44_0.Name == "label44_1")
            {
                // Going through the toggle handler resets the button's Name and image the same way
                // a manual stop does.
                label44_0_Click(sender, e);
            }
            this.panel9.Hide();
        }
        /// <summary>
        /// 生词显示界面关闭
        /// </summary>

        private void label31_Click(object sender, EventArgs e)
        {
            this.panel7.Hide();
            // Only the page number is reset; the list is rebuilt when showWord next runs.
            this.wordPageNow = 1;
        }
        /// <summary>
        /// 句子朗读音频
        /// </summary>
       
    
        private void label81_Click(object sender, EventArgs e)
        {
            Console.WriteLine(jooWords);
            // currentPage-1 is the index of the card on screen, the same mapping used by the next
            // and previous handlers.
            string sentence_audio = (string)jooWords["data"][currentPage-1]["Sentence_audio"];
            Console.WriteLine("audio---" + sentence_audio);
            this.axWindowsMediaPlayer2.URL = sentence_audio;
            this.axWindowsMediaPlayer2.Ctlcontrols.play();
        }

        /// <summary>
        /// 句子朗读评测
        /// </summary>
        private void label82_Click(object sender, EventArgs e)
        {
            Console.WriteLine("开始录音");
            // Playback is paused so it does not overlap the recording or the replay.
            this.axWindowsMediaPlayer2.Ctlcontrols.pause();
            // label82's text is its state: "录音" (record) starts a take, and "评测" (evaluate) stops
            // it and sends it for scoring.
            if (label82.Text == "录音")
            {
                Console.WriteLine("path-----" + path);
                string file = path + @"\1.wav";
                Console.WriteLine(file);
                // Any earlier 1.wav is deleted before a new take begins.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                
                // The recording goes through mciReplacement commands in order. Any open "movie"
                // alias is closed first, then a new WAVEAudio device is opened as "movie", set to
                // 16-bit, 8000 Hz, 2-channel PCM, and started.
                mciReplacement("close movie");
                mciReplacement("open new type WAVEAudio alias movie");
                mciReplacement("set movie bitspersample 16");
                mciReplacement("set movie samplespersec 8000");
                mciReplacement("set movie channels 2");
                mciReplacement("set movie format tag pcm");
                mciReplacement("record movie");
               
               
                label82.Text = "评测";
                label82.ForeColor = Color.Red;
             
                
                label42.Hide();
            }
            else
            {

                mciReplacement("stop movie");
                // The take is saved to path\1.wav, the same file Speech_Evaluation2 uploads and
                // label83_Click replays.
                mciReplacement("save movie " + path + @"\1.wav");
                mciReplacement("close movie");
                this.axWindowsMediaPlayer2.Ctlcontrols.pause();
               
                
                // The comma-joined base names of every .wav in path are used only to test whether
                // any recording exists. After a save, str is at least "1,".
                string[] files = Directory.GetFiles(path, "*.wav"); //获取目录中的所有wav文件路径字符串数组
                string str = "";
             
                foreach (string f in files)
                {
                    str = str + f.Substring(f.LastIndexOf('\\') + 1).Split(new char[] { '.' })[0]+",";

                }
                if (str.Length != 0)
                {
                    // A null result from Speech_Evaluation2 leaves the score, word panel and
                    // replay button as they were.
                    JObject joo = Speech_Evaluation2();
                    if (joo != null)
                    {
                    label42.Show();

                    // The score keeps total_score up to one digit after the point and multiplies
                    // it by 20. Example: "3.876" becomes "3.8", which gives 76.
                    label42.Text = "当前评测成绩为：" + ((double.Parse(joo["data"]["total_score"].ToString().Substring(0, joo["data"]["total_score"].ToString().IndexOf('.') + 2)) * 20)).ToString() + "分";

                    Console.WriteLine("当前句子长度" + joo["data"]["sentence"].ToString().Length.ToString());
                    Console.WriteLine("当前单词个数" + joo["data"]["word_count"].ToString());
                    Console.WriteLine("第一个单词" + joo["data"]["words"][0]["content"].ToString());
                    Console.WriteLine("第一个单词得分" + joo["data"]["words"][0]["score"].ToString());
                    int sentenceLong = joo["data"]["sentence"].ToString().Length;
                    // word_count sets the label array size, and data.words must hold at least that
                    // many entries.
                    int wordNums = int.Parse(joo["data"]["word_count"].ToString());//评价的单词个数

                    Label[] labelWord;
              
                 
                
                    labelWord = new  System.Windows.Forms.Label[wordNums];
               
                   
                        Console.WriteLine("label79长度--" + label79.Size.Width.ToString());
                        label79.Hide();
                        this.tableLayoutPanel15.Show();
                        // Clearing removes the previous evaluation's word labels before the new
                        // ones are added.
                        this.tableLayoutPanel15.Controls.Clear();
                        Console.WriteLine("wordNums---" + wordNums);
                        Console.WriteLine("tableLayoutPanel15---" + tableLayoutPanel15.Size.Width.ToString());
                        for (int i = 0; i < wordNums; i++)
                        {
                            labelWord[i] = new Label();
                            labelWord[i].TextAlign = ContentAlignment.MiddleCenter;//单词显示的初始样子
                            labelWord[i].Font = new System.Drawing.Font("Arial", 15);

                            labelWord[i].AutoSize = true;
                            string score = (joo["data"]["words"][i]["score"]).ToString();
                            // Word colours: scores below 1 are red, above 2.5 green, and 1 to 2.5
                            // inclusive black.
                            if (double.Parse(score) < 1)
                            {
                                labelWord[i].ForeColor = Color.Red;
                                labelWord[i].Text = joo["data"]["words"][i]["content"].ToString();
                            
                        }
                            else if (double.Parse(score) > 2.5)
                            {
                                labelWord[i].ForeColor = Color.Green;
                                labelWord[i].Text = joo["data"]["words"][i]["content"].ToString();
                            
                        }
                            else
                            {
                                labelWord[i].ForeColor = Color.Black;
                                labelWord[i].Text = joo["data"]["words"][i]["content"].ToString();
                            
                        }

                            tableLayoutPanel15.Controls.Add(labelWord[i]);
                            // The replay button is shown inside the loop, so it appears only when
                            // at least one word was scored.
                            this.label83.Show();
                        }
                    }

                    }
                    else
                    {
                        // Reached when path holds no .wav file at all.
                        MessageBox.Show("请先录音！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // Whatever the outcome, the button returns to "录音" in black, ready for a new
                    // take.
                    label82.Text = "录音";
                  
                
                label82.ForeColor = System.Drawing.Color.Black;


            }

        }

        /// <summary>
        /// 调用句子评测的接口222222222
        /// </summary>
        private JObject Speech_Evaluation2()
        {

            // Builds a multipart POST through HttpPostData. The sentence is lableNext4's text and
            // the file is path\1.wav. userId comes from login.uid, newsId from s, paraId is fixed
            // at "1", and IdIndex is lableNext4's Name. It uses a 30-second timeout.
            Console.WriteLine(s);
            Console.WriteLine(lableNext4.Name);
            Console.WriteLine(lableNext4.Text);
            Console.WriteLine(jooPassNums);
            string sentence = this.lableNext4.Text;
            string file = path + @"\1.wav";
            string type = "juniorEnglish";
            string userId = login.uid;
            Console.WriteLine("login.uid---" + login.uid);            
            string newsId = s.ToString();
            Console.WriteLine("voaid---" + voaid);
            string paraid = "1";
            Console.WriteLine("index.ToString()---" + index.ToString());
            string IdIndex = this.lableNext4.Name;

            string url = "https://ai.speech-eval.example/test/eval/";
            int timeout = 30000;

            Dictionary<String, String> parameters = new Dictionary<string, string>();
            parameters.Add("sentence", sentence);
            parameters.Add("type", type);
            parameters.Add("userId", userId);
            parameters.Add("newsId", newsId);
            parameters.Add("paraId", paraid);
            parameters.Add("IdIndex", IdIndex);
            Console.WriteLine("录音文件" + file);
            string payResult = "";
            try
            {
                // Only a WebException is caught; it is logged and payResult stays an empty string.
                // Any other exception goes up to label82_Click.
                payResult = HttpPostData(url, timeout, "file", file, parameters);
            }
            catch (System.Net.WebException ex)
            {
                Console.WriteLine(ex);
            }
            JObject stu = HttpUtils.str_to_json(payResult);
            Console.WriteLine("评测返回内容" + stu);

            // Both branches return stu: after the message (the request failed or the reply does
            // not parse) null goes back, and the caller shows no score.
            if (stu == null)
            {
                MessageBox.Show("加载错误，请稍后！", "系统消息", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
            }
            else
            {
                return stu;
            }

            return stu;
        }



        /// <summary>
        /// 调用句子评测的接口333333333
        /// </summary>
        private JObject Speech_Evaluation3(string fileNamePath, string sentence)
        {

            // Same request as Speech_Evaluation2, but the caller supplies the file and sentence,
            // and newsId, paraId and IdIndex come from the fields newsID, paraID and idIndex.
            string type = "juniorEnglish";
            string userId = login.uid;
            Console.WriteLine("login.uid---" + login.uid);
            string newsId = s.ToString();
            Console.WriteLine("voaid---" + voaid);
            Console.WriteLine("index.ToString()---" + index.ToString());
            Console.WriteLine(newsID);
            Console.WriteLine(paraID);
            Console.WriteLine(idIndex);
            string url = "https://ai.speech-eval.example/test/eval/";
            int timeout = 30000;

            Dictionary<String, String> parameters = new Dictionary<string, string>();
            parameters.Add("sentence", sentence);
            parameters.Add("type", type);
            parameters.Add("userId", userId);
            parameters.Add("newsId", newsID );
            parameters.Add("paraId", paraID );
            parameters.Add("IdIndex", idIndex );
            Console.WriteLine("录音文件" + fileNamePath);
            // No try here, so a failed request throws to the caller.
            string payResult = HttpPostData(url, timeout, "file", fileNamePath, parameters);
            JObject stu = HttpUtils.str_to_json(payResult);
            Console.WriteLine("评测返回内容" + stu);

            if (stu == null)
            {
                MessageBox.Show("加载错误，请稍后！", "系统消息", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    // shareScore keeps the whole-number part of total_score, so "3.876" gives "3";
                    // shareUrl comes from data.URL. If either field is missing, the error is
                    // logged and stu is still returned.
                    shareScore = stu["data"]["total_score"].ToString().Split(new char[] { '.' })[0];
                    shareUrl= stu["data"]["URL"].ToString();
                }
                catch
                {
                    Console.WriteLine("评测失败");
                }
                return stu;
            }

            return stu;
        }

        /// <summary>
        /// 评测录音重听
        /// </summary>

        private void label83_Click(object sender, EventArgs e)
        {
            label83.ForeColor = Color.Red;
            this.axWindowsMediaPlayer2.Ctlcontrols.pause();
            // Replays the take that label82_Click saved, pausing any current playback first.
            string file = path + @"\1.wav";
            // Points the player at the last saved recording in path and plays it.
            this.axWindowsMediaPlayer2.URL = file;
            this.axWindowsMediaPlayer2.Ctlcontrols.play();
            label83.ForeColor = Color.Black;
        }



        /// <summary>
        /// 闯关生词点击事件
        /// </summary>
        private void label29_Click(object sender, EventArgs e)
        {
            // The sender's text picks the case. "完成" (done) with fewer than jooNums correct ends
            // in failure; "完成" with all correct ends in success. Any other text asks the next
            // question.
            panel9.Show();
            panel10.Show();
            label42.Hide(); 
            Label label = (Label)sender;
            if (label.Text.Equals("完成")&& trueNums != jooNums)
            {
                // Example: 7 right out of 10 gives 0.7, shown as "70.00%".
                double t = Convert.ToDouble(trueNums) / Convert.ToDouble(jooNums);
                string ss = string.Format("{0:0.00%}",t);
                MessageBox.Show("闯关失败共做：" + jooNums + "题，做对" + trueNums + "题，正确比例："+ ss);
                // Both counters reset here so the next challenge starts at the first word with no
                // answers counted.
                countWord = 0;
                trueNums = 0;
                this.panel7.Hide();
                this.panel9.Hide();
                this.panel10.Hide();
                this.tableLayoutPanel16.Hide();
                try
                {
                    // sendScore failures are only logged, and the panels are already hidden by
                    // then.
                    sendScore();
                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1); ;
                }


            }
            else if (label.Text.Equals("完成"))
            {
                MessageBox.Show("恭喜您成功闯过1关，共学习单词" + jooNums + "个");
                countWord = 0;
                trueNums = 0;
                //更新通关数
                int num = (jooPassNums+1);
                //第一次通关
                if (num == unitID)
                {
                    string upd = "UPDATE levelsNumber SET passNums ="+ num +" WHERE uid = 928 AND bookID =" + series;
                    int cnt = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, upd, null);
                    Console.WriteLine("jooPassNums---通关数" + jooPassNums);
                 

                    Console.WriteLine(cnt);
                }

                this.panel7.Hide();
                this.panel9.Hide();
                this.panel10.Hide();
                this.tableLayoutPanel16.Hide();
                // displayLevel runs after the UPDATE, so it runs with the new pass count already
                // stored.
                displayLevel();
                try
                {
                    sendScore();
                }
                catch (Exception exp)
                {
                    Console.WriteLine(exp); ;
                }
            }
            else
            {
                Console.WriteLine("开始闯关");
                // 开始闯关 itself starts a new challenge: question 1, no answers yet.
                if (sender == label29)
                {
                    countWord = 0;
                    trueNums = 0;
                    wordList.Clear();
                }
                this.tableLayoutPanel16.Show();
                this.panel5.Show();
                this.panel7.Show();

                // Each question rebuilds the panel: the word label first, then the four options
                // that randomExp adds.
                tableLayoutPanel16.Controls.Clear();
                //1、单词
                Label labelY = new System.Windows.Forms.Label();
                labelY.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
                labelY.AutoSize = true;
                labelY.Font = new System.Drawing.Font("楷体", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));

                labelY.TabIndex = 0;


                labelY.Name = (string)jooWords["data"][countWord]["word"];
                labelY.Text = (string)jooWords["data"][countWord]["word"];
                labelY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                tableLayoutPanel16.Controls.Add(labelY);

                //2、显示题干
                randomExp();
                // countWord is incremented only after randomExp, because randomExp reads the
                // correct definition at jooWords["data"][countWord]. After the first question the
                // counter reads "1/jooNums".
                countWord++;
                this.label40.Text = countWord + "/" + jooNums;
                Console.WriteLine("countWord" + countWord);
            }
        }

        //根据当前关数，随机显示单词题干
        private void randomExp()
        {
            // Three random definitions from voa_word become the wrong options for this question.
            string sel = "SELECT def FROM voa_word ORDER BY RANDOM() LIMIT 3";
            Console.WriteLine(sel);
            DataTable data = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, sel, null);
            String newExp = sqlitehelper.ToJson(data, "data");
            JObject jooExp = HttpUtils.str_to_json(newExp);
            Console.WriteLine(jooExp);
            // The correct option is kept in the field labelExp1, so it can still be reached after
            // this method returns.
            labelExp1 = new System.Windows.Forms.Label();
            labelExp1.Anchor = System.Windows.Forms.AnchorStyles.None;
            labelExp1.AutoSize = false;
            labelExp1.Font = new System.Drawing.Font("楷体", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));

            labelExp1.TabIndex = 0;
            // Name holds the full definition, while Text may be shortened below.
            labelExp1.Name = (string)jooWords["data"][countWord]["def"];
            string exp = (string)jooWords["data"][countWord]["def"];
            Console.WriteLine("exp.Length---"+exp.Length);
            //限制文本框显示的长度
            if (exp.Length > 18)
            {
                exp = exp.Substring(0, 15) + "...";
                ToolTip tip = new ToolTip();
                tip.AutoPopDelay = 2000; 　　　　//语法: 设置 　AutoPopDelay 属性。
                tip.ShowAlways = true;
                tip.SetToolTip(labelExp1, (string)jooWords["data"][countWord]["def"]);
            }
            labelExp1.Text = exp;
            labelExp1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelExp1.Size = new System.Drawing.Size(450, 50);
            labelExp1.Image = Image.FromFile(Application.StartupPath + "/image/bg_gray.png");
            labelExp1.Click += new EventHandler(label40_Click);
            labelExp1.Cursor = Cursors.Hand;
           
            
            //存储答案的labels
            
            Label[] labels = new Label[4];
            // Slot 3 holds the correct answer and slots 0 to 2 hold the wrong ones, before
            // shuffling.
            labels[3] = labelExp1;
            //存储其他选项的labels
            for (int i = 0; i < 3; i++)
            {
                Label labelN = new System.Windows.Forms.Label();
                labelN.Anchor = System.Windows.Forms.AnchorStyles.None;
                labelN.AutoSize = false;
                labelN.Font = new System.Drawing.Font("楷体", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));

                labelN.TabIndex = 0;
                labelN.Name = (string)jooExp["data"][i]["def"];
                string exp1 = (string)jooExp["data"][i]["def"];
                if (exp1.Length > 18)
                {
                    exp1 = exp1.Substring(0, 15) + "...";
                    ToolTip tip = new ToolTip();
                    tip.AutoPopDelay = 2000; 　　　　//语法: 设置 　AutoPopDelay 属性。
                    tip.ShowAlways = true;
                    tip.SetToolTip(labelN, (string)jooExp["data"][i]["def"]);
                }
                labelN.Text = exp1;
                labelN.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                labelN.Size = new System.Drawing.Size(450, 50);
                labelN.Click += new EventHandler(label40_Click);
               
                labelN.Image = Image.FromFile(Application.StartupPath + "/image/bg_gray.png");
                labelN.Cursor = Cursors.Hand;
                labels[i] = labelN;
            }
            // Shuffle: random values 0 to 3 are drawn until all four have been seen. Each new
            // value adds that label to the panel, so the options appear in a random order, each
            // exactly once.
            Hashtable useRandom = new Hashtable(); //利用其哈希表特性去重
            Random random = new Random();

            for (int i = 0; useRandom.Count < 4; i++)
            {
                int randomNumber = random.Next(4);

                if (!useRandom.ContainsValue(randomNumber))
                {
                    useRandom.Add(randomNumber, randomNumber);
                    Console.WriteLine(randomNumber);
                    tableLayoutPanel16.Controls.Add(labels[randomNumber]);
                }

            }
            // answerCount starts at 0 for every new question.
            this.answerCount = 0;
        }
       
    }
}
