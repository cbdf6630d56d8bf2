/*
 * Runs sentence-by-sentence dubbing on the form: the user pages through the sentences in dubJO,
 * replays the original clip between start and end, and records their own voice through
 * mciReplacement commands. When the countdown ends, the recording is saved and sent to a remote
 * evaluation service, and the score, returned URL and duration are kept per paraID in three
 * dictionaries. Preview and publish then read those dictionaries. Shared fields (dubPageNow,
 * start, end, newsID, paraID, idIndex, audio) carry the selected sentence between handlers, so a
 * sentence must be chosen before recording, scoring, preview or publish. The same file also
 * handles rank paging, the group-join flow, the word-unit grid built from SQLite counts, and grid
 * lines painted on several panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WMPLib;

namespace NewConcept
{
    public partial class newconcept : Form
    {
        //上一句
        private void label11_Click(object sender, EventArgs e)
        {
            // Stepping to another sentence hides the countdown or score label and puts label17
            // back in original-audio mode, so its next click replays the source clip instead of an
            // older recording.
            label16.Hide();
            label17.Text = "听原音";
            // dubPageNow is 1-based, so 1 is the first sentence and there is nothing before it.
            if (dubPageNow == 1)
            {
                MessageBox.Show("前边没有数据了!");
            }
            else
            {
                dubPageNow--;
                Console.WriteLine(dubPageNow);
                // The JSON array is 0-based, so it is indexed with dubPageNow - 1; moving from
                // page 3 to page 2 reads data[1].
                string sentence = dubJO["data"][dubPageNow - 1]["sentence"].ToString();
                string timing = dubJO["data"][dubPageNow - 1]["timing"].ToString();
                string endTiming = dubJO["data"][dubPageNow - 1]["endTiming"].ToString();
                // These three ids later name the recording file in stopRecording and are sent with
                // the evaluation request, so they must match the sentence shown in label8.
                newsID = dubJO["data"][dubPageNow - 1]["voaId"].ToString();
                paraID = dubJO["data"][dubPageNow - 1]["paraId"].ToString(); ;
                idIndex = dubJO["data"][dubPageNow - 1]["idIndex"].ToString(); ;
                // timing and endTiming are parsed as seconds; label17_Click uses them for the seek
                // and pause points, and stopVideo records end - start as the duration.
                // double.Parse throws if the value is not numeric.
                start = double.Parse(timing);
                end = double.Parse(endTiming);
                label8.Text = sentence;
            }
        }
        //下一句
        private void label12_Click(object sender, EventArgs e)
        {
            label16.Hide();
            label17.Text = "听原音";

            // dubPages is the number of sentences, so page dubPages is the last one.
            if (dubPageNow == dubPages)
            {
                MessageBox.Show("后边没有数据了!");
            }
            else
            {
                dubPageNow++;
                Console.WriteLine(dubPageNow);
                // Same lookup as the previous-sentence handler; going from page 2 to page 3 reads
                // data[2].
                string sentence = dubJO["data"][dubPageNow - 1]["sentence"].ToString();
                string timing = dubJO["data"][dubPageNow - 1]["timing"].ToString();
                string endTiming = dubJO["data"][dubPageNow - 1]["endTiming"].ToString();
                newsID = dubJO["data"][dubPageNow - 1]["voaId"].ToString();
                paraID = dubJO["data"][dubPageNow - 1]["paraId"].ToString(); ;
                idIndex = dubJO["data"][dubPageNow - 1]["idIndex"].ToString(); ;
                start = double.Parse(timing);
                end = double.Parse(endTiming);
                label8.Text = sentence;
            }

        }

        /// <summary>
        /// Starts a 100 ms timer that counts down the recording window of end - start seconds and
        /// hands each tick to stopVideo. The parameters hide the start and end fields inside this
        /// method.
        /// </summary>
        private void stopVideoByTime(double start, double end)
        {
            startCountDown = start;
            endCountDown = end;
            // decimal is used so that repeated 0.1 steps stay exact: start 2.5 and end 4.3 give
            // 1.8, which reaches exactly 0.0 after 18 ticks. Summing 0.1 in double would drift.
            countDown = (decimal)end - (decimal)start;
            Console.WriteLine("countDown---" + countDown.ToString());
            time = new System.Timers.Timer();
            // SynchronizingObject makes Elapsed run on the form's thread: stopVideo changes
            // labels, the player and can show a MessageBox.
            time.SynchronizingObject = this;
            time.Start();
            time.Interval = 100;
            time.Elapsed += new System.Timers.ElapsedEventHandler(stopVideo);
            time.AutoReset = true;
            time.Enabled = true;
            // label16 shows the whole window first and is then updated by stopVideo on each tick.
            label16.Show();
            label16.Text = countDown.ToString();
        }
        /// <summary>
        /// Elapsed handler for the countdown. Each tick removes 0.1 s until the window is used up;
        /// then it pauses the video, ends recording, scores the file and stores the result for this
        /// sentence.
        /// </summary>
        private void stopVideo(object sender, EventArgs e)
        {
            // The 0.01 threshold sends the tick that finds exactly 0.0 to the stop branch: with
            // 0.2 left, one tick leaves 0.1, the next leaves 0.0, and the third stops.
            if (countDown > 0.01M)
            {
                Console.WriteLine("倒计时");

                Console.WriteLine(countDown);
                startCountDown = startCountDown + 0.1;
                countDown = countDown - 0.1M;
                label16.Text = countDown.ToString();
            }
            else
            {

                // Closing the timer that raised this tick keeps it from firing again after the
                // stop work has started.
                axWindowsMediaPlayer1.Ctlcontrols.pause();
                ((System.Timers.Timer)sender).Close();
                ((System.Timers.Timer)sender).Dispose();
                // Puts the record button back to its idle image and tag.
                label13.Image = Image.FromFile(Application.StartupPath + "/image/yuyin.png");
                label13.Tag = "录音";

                // stopRecording must run first because it saves the file and sets this.audio,
                // which Speech_Evaluation uploads.
                stopRecording();
                Newtonsoft.Json.Linq.JObject jo = this.Speech_Evaluation();
                // With no evaluation result, nothing is stored for this sentence and label16 keeps
                // the last countdown value.
                if (jo == null)
                {
                    return;
                }
                // total_score is multiplied by 20 and rounded by Convert.ToInt32, with midpoints
                // going to the even number; for example 4.2 gives 84.
                int score = Convert.ToInt32(20 * double.Parse(jo["data"]["total_score"].ToString()));
                string url = jo["data"]["URL"].ToString();
                // All three dictionaries are keyed by paraID, so scoring a sentence again
                // overwrites its entry. Their Count is the number of distinct sentences scored,
                // which preview and publish rely on.
                if (dicScore.TryGetValue(paraID, out _))
                {
                    dicScore[paraID] = score;
                }
                else
                {
                    dicScore.Add(paraID, score);
                }
                if (dicUrl.TryGetValue(paraID, out _))
                {
                    dicUrl[paraID] = url;
                }
                else
                {
                    dicUrl.Add(paraID, url);
                }
                if (dicDur.TryGetValue(paraID, out _))
                {
                    // The stored duration comes from the start and end fields of the current
                    // sentence, not from the countdown.
                    dicDur[paraID] = (end - start);
                }
                else
                {
                    dicDur.Add(paraID, (end - start));
                }

                Console.WriteLine("score---" + score.ToString());
                label16.Text = score.ToString() + "分";
            }
        }

        /// <summary>
        /// Sends the recorded file at this.audio, together with the sentence text and ids, to the
        /// evaluation endpoint through HttpPostData with the "file" parameter name, and returns the
        /// parsed reply.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject Speech_Evaluation()
        {




            Console.WriteLine("JuniorEnglishPC");
            string filename = this.audio;
            // The sentence text is read from label8, which the paging handlers fill, so it matches
            // the ids set at the same time.
            string sentence = label8.Text;
            string type = "juniorEnglish";
            string userId = login.uid;
            Console.WriteLine("login.uid---" + login.uid);
            string url = "https://ai.langlab.example/test/eval/";
            int timeout = 30000;
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("sentence", sentence);
            data.Add("type", type);
            data.Add("userId", userId);
            data.Add("newsId", newsID);
            data.Add("paraId", paraID);
            data.Add("IdIndex", idIndex);

            Console.WriteLine("录音文件" + filename);
            string res = "";
            // Only WebException is caught and leaves res empty; any other exception goes up to the
            // caller.
            try
            {
                res = HttpPostData(url, timeout, "file", filename, data);
            }
            catch (System.Net.WebException ex)
            {
                Console.WriteLine(ex);
            }

            Newtonsoft.Json.Linq.JObject jsonStr = common.HttpUtils.str_to_json(res);

            Console.WriteLine("评测返回内容" + jsonStr);

            // When the request fails or the reply does not parse, the warning is shown and null
            // is returned; the Retry/Cancel choice is not read.
            if (jsonStr == null)
            {
                MessageBox.Show("加载错误，请稍后！", "系统消息", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
            }
            else
            {
                return jsonStr;
            }
            return jsonStr;
        }

        /// <summary>
        /// Sends a fixed sequence of commands under the alias movie: close, open a new WAVEAudio
        /// device, set 16-bit, 8000 Hz, 2-channel PCM, then record. The format is set before record
        /// starts.
        /// </summary>
        private void startRecording()
        {
            Console.WriteLine("开始录音");


            // Closing first frees the movie alias in case an earlier session left it open, so the
            // following open can reuse the name.
            mciReplacement("close movie");
            //以新的WAVEAudio类型打开并命名为movie
            mciReplacement("open new type WAVEAudio alias movie");
            //录音比特率16，样本频率8000，通道2，格式tag pcm采集录音
            mciReplacement("set movie bitspersample 16");
            mciReplacement("set movie samplespersec 8000");
            mciReplacement("set movie channels 2");
            mciReplacement("set movie format tag pcm");
            //开始录音
            mciReplacement("record movie");
        }

        /// <summary>
        /// Stops, saves and closes the movie recording in that order. It then switches the UI so
        /// the user can replay the take or open the preview.
        /// </summary>
        private void stopRecording()
        {

            Console.WriteLine("关闭录音");
            Console.WriteLine(newsID);
            Console.WriteLine(paraID);
            Console.WriteLine(idIndex);
            // The file name is newsID_paraID_idIndex.wav under the audio folder; for newsID 101,
            // paraID 3 and idIndex 1 it is path\audio\101_3_1.wav. playLocalAudio rebuilds names
            // in the same pattern.
            this.audio = path + "\\audio\\" + newsID + "_" + paraID + "_" + idIndex + ".wav";
            Console.WriteLine(this.audio);
            //停止录音
            mciReplacement("stop movie");
            //保存录音文件
            mciReplacement("save movie " + this.audio);
            //关闭录音
            mciReplacement("close movie");
            Console.WriteLine("执行完毕");
            // label17 switches to recording-playback mode, and label18 (preview) is shown only
            // after a take has been saved.
            label17.Text = "听录音";
            label17.Show();
            label18.Show();

        }

        /// <summary>
        /// What a click does depends on label17's text. In recording-playback mode it plays the
        /// saved take in player 2; otherwise it replays the original sentence in player 1.
        /// </summary>
        private void label17_Click(object sender, EventArgs e)
        {

            if (label17.Text.ToString() == "听录音")
            {
                // Player 2 is paused before its URL changes so the new take starts cleanly.
                axWindowsMediaPlayer2.Ctlcontrols.pause();
                axWindowsMediaPlayer2.URL = this.audio;
                axWindowsMediaPlayer2.Ctlcontrols.play();
            }
            else
            {
                Console.WriteLine("听原音");

                // Unmutes player 1 in case it was muted, then seeks to the sentence start in
                // seconds.
                axWindowsMediaPlayer1.settings.mute = false;
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = start;

                axWindowsMediaPlayer1.Ctlcontrols.play();
                // Pauses once playback passes end, so only the selected sentence is heard.
                pauseAtEnd(axWindowsMediaPlayer1, end, null);
                Console.WriteLine("start--" + start.ToString());
                Console.WriteLine("end--" + end.ToString());
            }
        }

        /// <summary>
        /// Pauses the player once its position passes end, then runs done. A form timer checks
        /// every 50 ms, so the window keeps working meanwhile; a position that stays put for two
        /// seconds (the medium ended before end, or never started) ends the wait too. A new wait
        /// ends the one before it.
        /// </summary>
        private void pauseAtEnd(AxWMPLib.AxWindowsMediaPlayer player, double end, Action done)
        {
            // Disposing the earlier timer stops its checks, and its done callback still runs so
            // whoever waited on it is not left waiting.
            if (waitEnd != null)
            {
                waitEnd.Dispose();
                waitDone?.Invoke();
            }
            System.Windows.Forms.Timer wait = new System.Windows.Forms.Timer();
            waitEnd = wait;
            waitDone = done;
            // last starts at -1 so the first tick never counts as a stalled position.
            double last = -1;
            int still = 0;
            wait.Interval = 50;
            wait.Tick += (sender, e) =>
            {
                double position = player.Ctlcontrols.currentPosition;
                // still counts consecutive ticks with an unchanged position; 40 ticks at 50 ms is
                // the two-second stall limit.
                still = position == last ? still + 1 : 0;
                last = position;
                if (position > end || still >= 40)
                {
                    // The timer is disposed and waitEnd cleared before pausing, so a later
                    // pauseAtEnd call does not dispose it again or run this done a second time.
                    wait.Dispose();
                    waitEnd = null;
                    player.Ctlcontrols.pause();
                    done?.Invoke();
                }
            };
            wait.Start();
        }

        /// <summary>
        /// Opens the preview. It computes accuracy, completeness and fluency from the scored
        /// sentences, plays the reference audio in player 2 and the video in player 1, and starts a
        /// timer that plays each saved recording in player 3 at its listed time.
        /// </summary>
        private void label18_Click(object sender, EventArgs e)
        {
            panel3.Show();
            label24.Show();
            label25.Show();
            Console.WriteLine("预览");
            int dicScoreSum = 0;
            // allNums is the number of distinct sentences with a score, not the number of
            // sentences in the text.
            int allNums = dicScore.Count;
            foreach (int i in dicScore.Values)
            {
                Console.WriteLine("dicScore = {0}", i);
                dicScoreSum = dicScoreSum + i;
            }
            // Integer division truncates: scores 84, 75 and 90 sum to 249, and 249 / 3 gives 83.
            int aveScore = (dicScoreSum / allNums);
            this.aveScore = aveScore;
            label21.Text = "准确度：" + aveScore.ToString() + "%";

            // Completeness is scored sentences over all sentences; 3 of 4 gives 0.75, which the
            // "0%" format shows as 75%.
            double integrity = Convert.ToDouble(allNums) / Convert.ToDouble(dubPages);
            string jsonIntegrity = string.Format("{0:0%}", integrity);
            label22.Text = "完整度：" + jsonIntegrity;
            // Fluency is the average score times 1.23, truncated: 83 gives 102.09 and shows as
            // 102%.
            int fluency = (int)(aveScore * 1.23);
            label23.Text = "流畅度：" + fluency.ToString() + "%";
            axWindowsMediaPlayer2.Ctlcontrols.pause();
            string url = "http://static.langlab.example/sounds/voa" + sound;
            Console.WriteLine("url---" + url);
            axWindowsMediaPlayer2.URL = url;
            axWindowsMediaPlayer2.Ctlcontrols.play();
            // The first three characters of newsID name the video folder; newsID 3125 gives
            // .../312/3125.mp4. newsID needs at least three characters or Substring throws.
            string midURL = newsID.Substring(0, 3);
            axWindowsMediaPlayer1.URL = "http://static.langlab.example/video/voa/" + midURL + "/" + newsID + ".mp4";
            axWindowsMediaPlayer1.Ctlcontrols.play();
            // Restarts the sentence counter that playLocalAudio uses to pick the next recording,
            // after stopping an earlier preview that still uses it.
            i = 1;
            if (timePlay != null)
            {
                timePlay.Close();
            }
            // The new timer is also kept in timePlay so that the next preview can close it.
            time = new System.Timers.Timer();
            timePlay = time;
            time.SynchronizingObject = this;
            time.Start();
            time.Interval = 100;
            time.Elapsed += new System.Timers.ElapsedEventHandler(playLocalAudio);
            time.AutoReset = true;
            time.Enabled = true;
        }
        /// <summary>
        /// On each 100 ms tick it reads player 2's position and, when that position matches a time
        /// in list, starts the next saved recording in player 3. It stops the timer once the
        /// reference audio reaches its duration.
        /// </summary>
        private void playLocalAudio(object sender, EventArgs e)
        {
            try
            {
                double appTotal = axWindowsMediaPlayer2.currentMedia.duration;
                double appCurrent = axWindowsMediaPlayer2.Ctlcontrols.currentPosition;
                // The position is rounded to one decimal through a string so it can equal a list
                // entry exactly; 12.347 becomes "12.3" and then 12.3.
                string appC = Convert.ToDouble(appCurrent).ToString("0.0");
                double appCD = double.Parse(appC);
                // Once the position reaches the media duration, the timer is closed and no more
                // recordings are started.
                if (appCD < appTotal)
                {
                    if (list.Contains(appCD))
                    {
                        axWindowsMediaPlayer3.Ctlcontrols.pause();
                        // The file name uses the counter i in the paraID slot and 1 as idIndex, so
                        // it matches stopRecording's names only when paraIds count from 1 in list
                        // order and idIndex is 1.
                        string url = path + "\\audio\\" + newsID + "_" + i.ToString() + "_" + 1.ToString() + ".wav";
                        Console.WriteLine("url---" + url);
                        axWindowsMediaPlayer3.URL = url;
                        axWindowsMediaPlayer3.Ctlcontrols.play();
                        // Advancing i moves on to the next sentence's recording for the next
                        // matching time.
                        i++;
                    }

                }
                else
                {
                    ((System.Timers.Timer)sender).Close();
                    ((System.Timers.Timer)sender).Dispose();
                }
            }
            catch (Exception ee)
            {
                // Any exception is written to the console and swallowed, so the timer keeps
                // ticking and later ticks try again.
                Console.WriteLine(ee);

            }
        }


        /// <summary>
        /// Publishes the dub. It posts the average score plus one entry per scored sentence
        /// (duration, index, begin and end time, evaluation URL) as JSON, and reports the result in
        /// a message box.
        /// </summary>
        private void label24_Click(object sender, EventArgs e)
        {


            try
            {
                label24.Hide();
                foreach (string i in dicScore.Keys)
                {
                    Console.WriteLine("Key = {0}", i);
                }
                foreach (int i in dicScore.Values)
                {
                    Console.WriteLine("dicScore = {0}", i);

                }
                foreach (string i in dicUrl.Values)
                {
                    Console.WriteLine("dicUrl = {0}", i);

                }
                foreach (double i in dicDur.Values)
                {
                    Console.WriteLine("dicDur = {0}", i);

                }
                string url = "http://voa.langlab.example/voa/UnicomApi2?protocol=60002&content=3&userid=" + login.uid;
                Console.WriteLine("name---" + name);
                Dictionary<string, object> dicVid = new Dictionary<string, object>();
                dicVid.Add("appName", "voa");
                dicVid.Add("flag", 1);
                dicVid.Add("format", "json");
                dicVid.Add("sound", sound);
                dicVid.Add("platform", "android");
                dicVid.Add("voaid", newsID);
                // paraId and idIndex are 0 at the top level; the per-sentence data goes in wavList
                // instead.
                dicVid.Add("paraId", 0);
                dicVid.Add("idIndex", 0);
                dicVid.Add("score", aveScore);
                dicVid.Add("topic", "voa");
                dicVid.Add("username", name);
                dicVid.Add("shuoshuotype", 3);
                ArrayList arrayList = new ArrayList();
                // Entries are looked up by the keys "1", "2" and so on up to Count, so the
                // dictionary keys must be exactly those paraIDs. A missing key throws, and the
                // outer catch reports it as a failed publish.
                for (int i = 0; i < dicScore.Count; i++)
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();

                    dic.Add("duration", dicDur[(i + 1).ToString()]);
                    dic.Add("index", i + 1);
                    // Each entry begins at list[i] and ends at list[i + 1]. For the last entry the
                    // index is out of range, so the inner catch uses the end field instead: with
                    // list 0.0, 4.2, 9.8 and three scores, entry 3 runs from 9.8 to end.
                    dic.Add("beginTime", list[i]);
                    try
                    {
                        dic.Add("endTime", list[i + 1]);
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee);
                        dic.Add("endTime", end);
                    }
                    dic.Add("URL", dicUrl[(i + 1).ToString()]);
                    arrayList.Add(dic);
                }

                dicVid.Add("wavList", arrayList);
                // JavaScriptSerializer turns the nested dictionaries into JSON objects and the
                // ArrayList into the wavList array.
                System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer(); //序列化类
                string dubPostJson = jsonSerializer.Serialize(dicVid);
                string jsonStr = HttpPostJson(url, dubPostJson);
                Console.WriteLine(jsonStr);
                Newtonsoft.Json.Linq.JObject jo = common.HttpUtils.str_to_json(jsonStr);
                Console.WriteLine(jo);

                // Success means only that the reply's Message is "OK". An unparsable reply or a
                // missing Message throws and ends in the catch with the same failure message.
                if (jo["Message"].ToString() == "OK")
                {
                    MessageBox.Show("配音发布成功！");
                }
                else
                {
                    MessageBox.Show("配音发布失败，请检查网络设置！");
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee);
                MessageBox.Show("配音发布失败，请检查网络设置！");
            }

        }

        /// <summary>
        /// pageNumber stays within 1..totalPage; after each change fillingRankData reloads the
        /// ranking for the new page.
        /// </summary>
        private void label60_Click(object sender, EventArgs e)
        {

            if (pageNumber < totalPage)
            {
                pageNumber++;
                fillingRankData();
            }
            else
            {
                MessageBox.Show("已经是最后一页了！");
            }
        }

        private void label59_Click(object sender, EventArgs e)
        {

            if (pageNumber > 1)
            {
                pageNumber--;
                fillingRankData();
            }
            else
            {
                MessageBox.Show("已经是第一页了！");
            }
        }

        /// <summary>
        /// Stops all three players, clears state and, for a logged-in user, shows the group panel.
        /// It asks the server for the user's status in group 9971 and sets label39 to one of four
        /// states that label39_Click acts on.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            doClear();
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer2.Ctlcontrols.stop();
            axWindowsMediaPlayer3.Ctlcontrols.stop();
            if (login.status.Equals("success"))
            {
                panel13.Hide();
                panel11.Hide();
                panel6.Hide();
                label91.Hide();
                panel8.Show();
                label48.Hide();
                textBox1.Hide();
                label49.Hide();
                panel1.Hide();
                string checkUrl = "https://ai.langlab.example/nlp/checkgroups/?uid=" + login.uid + "&groupid=" + 9971;
                Console.WriteLine("check----" + checkUrl);
                Newtonsoft.Json.Linq.JObject check = common.HttpUtils.str_to_json(common.HttpUtils.Get(checkUrl, System.Text.Encoding.GetEncoding("utf-8")));//发送GET请求
                // Status 1 or 3 counts as a member, 0 as pending, and 2 as refused; any other
                // value offers the user the chance to apply.
                if (check["groupinfo"]["status"].ToString() == "1" || check["groupinfo"]["status"].ToString() == "3")
                {
                    Console.WriteLine("在群里");
                    label39.Text = "进入聊天";
                }
                else if (check["groupinfo"]["status"].ToString() == "0")
                {
                    Console.WriteLine("审核中");
                    label39.Text = "审核中";
                    label39.BackColor = Color.Green;
                }
                else if (check["groupinfo"]["status"].ToString() == "2")
                {
                    Console.WriteLine("被拒绝");
                    label39.Text = "被拒绝";
                    label39.BackColor = Color.Red;
                }
                else
                {
                    Console.WriteLine("未申请");
                    label39.Text = "申请加入";
                    label39.BackColor = Color.DarkOrange;
                }

            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void label39_Click(object sender, EventArgs e)
        {
            // This local hides the label39 field inside the method and refers to the clicked
            // label.
            Label label39 = (Label)sender;
            if (label39.Text == "进入聊天")
            {
                Console.WriteLine("进入聊天");

                // One ChatRoom window is reused; a new one is created only if none exists yet or
                // the last one was closed and disposed.
                if (chat == null || chat.IsDisposed)
                {
                    chat = new ChatRoom();
                    chat.Show();
                }
                else
                {
                    chat.BringToFront();
                }
            }
            else
            {

                label48.Show();
                textBox1.Show();
                label49.Show();
            }

        }



        /// <summary>
        /// Sends a request to join group 9971 with the typed reason. On success label39 shows the
        /// same pending state that button8_Click uses for status 0.
        /// </summary>
        private void label49_Click(object sender, EventArgs e)
        {
            // The input controls are hidden before the reason is checked, so an empty reason also
            // closes the input while showing the prompt.
            label48.Hide();
            textBox1.Hide();
            label49.Hide();
            string uid = login.uid;
            Console.WriteLine("加群UID" + uid);
            string groupid = 9971 + "";
            string reason = textBox1.Text;
            Console.WriteLine("加群理由" + reason);
            string name = this.name;
            Console.WriteLine("加群昵称" + name);
            string imgsrc = "http://static1.langlab.example/uc_server/images/noavatar_middle.jpg";
            // A reason made only of whitespace counts as empty and no request is sent.
            if (textBox1.Text.Trim().Length != 0)
            {
                // The reason is URL-encoded because it is free text typed by the user.
                string checkUrl = "https://ai.langlab.example/nlp/addgroup/?uid=" + uid + "&groupid=" + groupid + "&reason=" + System.Web.HttpUtility.UrlEncode(reason) + "&groupuname=" + name + "&groupuimage=" + imgsrc;
                Newtonsoft.Json.Linq.JObject jo = common.HttpUtils.str_to_json(common.HttpUtils.Get(checkUrl, System.Text.Encoding.GetEncoding("utf-8")));//发送GET请求
                if (jo["result"].ToString() == "success")
                {
                    Console.WriteLine(jo["state"].ToString());
                    label39.Text = "审核中";
                    label39.BackColor = Color.Green;
                }
                else
                {
                    MessageBox.Show("网络有问题", "提示");
                }

            }
            else
            {
                MessageBox.Show("请输入加群理由", "提示");
            }

        }


        /// <summary>
        /// Switches to word mode for logged-in users: the word page goes back to 1, players stop,
        /// word panels are shown, and label96 is highlighted while the other two tab labels return
        /// to white.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (login.status.Equals("success"))
            {
                wordPageNow = 1;
                button = "word";
                doClear();
                label91.Hide();
                panel6.Show();
                panel8.Show();
                panel11.Show();
                panel13.Hide();
                axWindowsMediaPlayer1.Ctlcontrols.stop();
                axWindowsMediaPlayer2.Ctlcontrols.stop();
                axWindowsMediaPlayer3.Ctlcontrols.stop();
                panel13.Show();
                panel15.Show();
                panel16.Show();
                panel19.Show();
                panel21.Show();
                label96.ForeColor = Color.Orange;
                label90.ForeColor = Color.White;
                label70.ForeColor = Color.White;
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Fills the unit grid for the current book. It maps series to a grade label, counts the
        /// book's words and units in SQLite, decides how many units are unlocked, and adds one
        /// clickable label per unit.
        /// </summary>
        private void displayLevel()
        {
            // A series outside the listed cases leaves Level null, which the concatenation below
            // turns into an empty prefix.
            string Level = null;
            switch (series)
            {
                case 205:
                    Level = "1年级上（新起点）";
                    break;
                case 206:
                    Level = "1年级下（新起点）";
                    break;
                case 207:
                    Level = "2年级上（新起点）";
                    break;
                case 208:
                    Level = "2年级下（新起点）";
                    break;
                case 209:
                    Level = "3年级上（新起点）";
                    break;
                case 210:
                    Level = "3年级下（新起点）";
                    break;
                case 211:
                    Level = "4年级上（新起点）";
                    break;
                case 212:
                    Level = "4年级下（新起点）";
                    break;
                case 213:
                    Level = "5年级上（新起点）";
                    break;
                case 214:
                    Level = "5年级下（新起点）";
                    break;
                case 215:
                    Level = "6年级上（新起点）";
                    break;
                case 216:
                    Level = "6年级下（新起点）";
                    break;
                case 222:
                    Level = "3年级上（PEP）";
                    break;
                case 223:
                    Level = "3年级下（PEP）";
                    break;
                case 224:
                    Level = "4年级上（PEP）";
                    break;
                case 225:
                    Level = "4年级下（PEP）";
                    break;
                case 226:
                    Level = "5年级上（PEP）";
                    break;
                case 227:
                    Level = "5年级下（PEP）";
                    break;
                case 228:
                    Level = "6年级上（PEP）";
                    break;
                case 229:
                    Level = "6年级下（PEP）";
                    break;
                case 230:
                    Level = "3年级上（精通）";
                    break;
                case 231:
                    Level = "3年级下（精通）";
                    break;
                case 232:
                    Level = "4年级上（精通）";
                    break;
                case 233:
                    Level = "4年级下（精通）";
                    break;
                case 234:
                    Level = "5年级上（精通）";
                    break;
                case 235:
                    Level = "5年级下（精通）";
                    break;
                case 236:
                    Level = "6年级上（精通）";
                    break;
                case 237:
                    Level = "6年级下（精通）";
                    break;

            }
            tableLayoutPanel13.Controls.Clear();
            string wordNumsString = "SELECT COUNT(1) AS num FROM talk_show_words WHERE book_id =" + series.ToString();
            Console.WriteLine(wordNumsString);
            DataTable wordNumsList = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, wordNumsString, null);
            Console.WriteLine("dtWord" + wordNumsList);
            // Query results go through ToJson and str_to_json, and the count is then read as
            // data[0].num.
            string textWordNums = sqlitehelper.ToJson(wordNumsList, "data");
            Console.WriteLine("wordNums" + textWordNums);
            Newtonsoft.Json.Linq.JObject joowordNums = common.HttpUtils.str_to_json(textWordNums);
            int wordNums = (int)joowordNums["data"][0]["num"];
            label28.Text = (Level + "共" + wordNums.ToString() + "个单词");
            // The GROUP BY unit_id subquery yields one row per unit, so this count is the number
            // of units, kept in classNum.
            string classNumsString = "SELECT COUNT(1)AS num FROM ( SELECT * FROM talk_show_words WHERE book_id = " + series.ToString() + " GROUP BY unit_id )";
            DataTable dtclassNumsList = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, classNumsString, null);

            string textclassNums = sqlitehelper.ToJson(dtclassNumsList, "data");
            Newtonsoft.Json.Linq.JObject jooclassNums = common.HttpUtils.str_to_json(textclassNums);
            int classNums = (int)jooclassNums["data"][0]["num"];
            classNum = classNums;
            int passNums;
            // A user who is not logged in or is not VIP gets passNums 1, so only Unit1 is drawn as
            // unlocked.
            if (login.status.Equals("") || login.vipstatus == "0")
            {
                passNums = 1;
            }
            else
            {
                Console.WriteLine("uid----" + login.uid);
                Console.WriteLine("VIP???" + login.vipstatus);
                string passNumsString = "SELECT passNums FROM levelsNumber WHERE uid = 928 and bookID = " + series.ToString();
                Console.WriteLine(passNumsString);
                DataTable passNumsList = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, passNumsString, null);
                Console.WriteLine("dtPassNums----" + passNumsList);
                string textPassNums = sqlitehelper.ToJson(passNumsList, "data");
                Console.WriteLine("textPassNums----" + textPassNums);
                Newtonsoft.Json.Linq.JObject jooPassNums = common.HttpUtils.str_to_json(textPassNums);
                Console.WriteLine(jooPassNums);
                passNums = (int)jooPassNums["data"][0]["passNums"];
            }
            // jooPassNums is the unlocked-unit count that label27_Click_1 compares the clicked
            // unit against.
            this.jooPassNums = passNums;

            // Units 1..passNums get the word2 image and units after that get word1; with passNums
            // 2 and classNums 6, Unit1 and Unit2 show one image and Unit3 to Unit6 the other. Tag
            // holds the unit number.
            for (int i = 1; i <= passNums; i++)
            {
                Label label = new Label();
                label.Anchor = AnchorStyles.None;
                label.Font = new Font("楷体", 12F);
                label.ForeColor = Color.White;
                label.Name = "Unit" + i.ToString();
                label.Size = new Size(110, 110);
                label.TabIndex = 0;
                label.Text = "Unit" + i.ToString();
                label.Tag = i;
                label.TextAlign = ContentAlignment.BottomCenter;
                label.Click += new EventHandler(label27_Click_1);
                label.Cursor = Cursors.Hand;
                label.Image = Image.FromFile(Application.StartupPath + "/image/word2.png");
                label.ImageAlign = ContentAlignment.TopCenter;
                tableLayoutPanel13.Controls.Add(label);
            }
            // If passNums is at least classNums, this loop adds nothing.
            for (int i = passNums + 1; i <= classNums; i++)
            {

                Label label = new Label();
                label.Anchor = AnchorStyles.None;
                label.Image = Image.FromFile(Application.StartupPath + "/image/word1.png");
                label.ImageAlign = ContentAlignment.TopCenter;
                label.Font = new Font("楷体", 12F);
                label.ForeColor = Color.White;
                label.Name = "Unit" + i.ToString();
                label.Size = new Size(110, 110);
                label.TabIndex = 0;
                label.Text = "Unit" + i.ToString();
                label.Tag = i;
                label.TextAlign = ContentAlignment.BottomCenter;
                label.Click += new EventHandler(label27_Click_1);
                label.Cursor = Cursors.Hand;

                tableLayoutPanel13.Controls.Add(label);
            }



        }

        /// <summary>
        /// Opens a unit's word list if the unit is open to this user. It loads the unit's words
        /// from SQLite, works out pages of ten, and shows the first page.
        /// </summary>
        private void label27_Click_1(object sender, EventArgs e)
        {
            label91.Hide();
            Console.WriteLine("here---");
            Label label = (Label)sender;
            unitID = (int)label.Tag;
            Console.WriteLine(label.Tag);

            if (login.status.Equals("success"))
            {
                Console.WriteLine("当前通过课程数" + jooPassNums.ToString());
                // Label.ToString gives the type name followed by ", Text: Unit3". Splitting on ':'
                // gives " Unit3" for the title, and stripping non-digits leaves "3".
                String str = sender.ToString();
                String[] str2 = str.Split(':');
                string hnum = System.Text.RegularExpressions.Regex.Replace(str, @"[^0-9]+", "");
                Console.WriteLine("当前点击课程数" + hnum);
                // A non-VIP user cannot open any unit above the unlocked count.
                if (login.vipstatus == "0" && int.Parse(hnum) > jooPassNums)
                {

                    MessageBox.Show("体验结束，请充值VIP");
                }
                else
                {
                    // Other users may open one unit past the unlocked count; with jooPassNums 2,
                    // Unit1 to Unit3 open and Unit4 shows the locked message.
                    if (int.Parse(hnum) <= jooPassNums + 1)
                    {
                        label30.Text = str2[1] + "单词";
                        panel5.Hide();
                        panel6.Show();
                        panel7.Show();
                        label71.Hide();
                        s += int.Parse(hnum);
                        string wordsString = "SELECT * FROM talk_show_words WHERE book_id = " + series.ToString() + " AND unit_id = " + label.Tag.ToString();
                        Console.WriteLine(wordsString);
                        DataTable wordsList = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, wordsString.ToString(), null);
                        string textWords = sqlitehelper.ToJson(wordsList, "data");
                        Newtonsoft.Json.Linq.JObject jooWords = common.HttpUtils.str_to_json(textWords);
                        this.jooWords = jooWords;
                        string passNumsString = "SELECT COUNT(1) AS num FROM talk_show_words WHERE book_id = " + series.ToString() + " AND unit_id = " + label.Tag.ToString();
                        Console.WriteLine(passNumsString);
                        DataTable passNumsList = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, passNumsString.ToString(), null);
                        string textPassNums = sqlitehelper.ToJson(passNumsList, "data");
                        Newtonsoft.Json.Linq.JObject jooPassNums = common.HttpUtils.str_to_json(textPassNums);
                        jooNums = (int)jooPassNums["data"][0]["num"];
                        // Pages hold ten words, rounded up: 23 words give 3 pages and 20 give 2.
                        if (jooNums % 10 != 0)
                        {
                            wordPages = jooNums / 10 + 1;
                        }
                        else
                        {
                            wordPages = jooNums / 10;
                        }
                        Console.WriteLine("wordPages---" + wordPages.ToString());
                        // The next-page control is shown only when there is more than one page.
                        if (wordPages > 1)
                        {
                            label73.Show();
                        }
                        showWord(1);

                    }
                    else
                    {
                        MessageBox.Show("未解锁上一课内容！");

                    }
                }
            }
            else
            {
                MessageBox.Show("还没登录，请先登录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Paints fillCount horizontal rules 53 px apart and 900 px wide; each is a rectangle 0.1
        /// px high. DoubleBuffered is protected, so it is set through reflection to reduce flicker
        /// while repainting.
        /// </summary>
        private void tableLayoutPanel18_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            this.tableLayoutPanel18.GetType().GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
               System.Reflection.BindingFlags.NonPublic
               ).SetValue(this.tableLayoutPanel18, true, null);
            Pen p = new Pen(Color.Gray);
            float startY = 0.1f;
            for (int i = 0; i < fillCount; i++)
            {
                int nexty = 53 * (i + 1);
                e.Graphics.DrawRectangle(p, 0, nexty, 900, startY);//绘制矩形边框
            }
            p.Dispose();
        }

        /// <summary>
        /// Same rule drawing as tableLayoutPanel18_CellPaint, with the rules 52 px apart.
        /// </summary>
        private void tableLayoutPanel14_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            this.tableLayoutPanel14.GetType().GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
               System.Reflection.BindingFlags.NonPublic
               ).SetValue(this.tableLayoutPanel14, true, null);
            Pen p = new Pen(Color.Gray);
            float startY = 0.1f;
            for (int i = 0; i < fillCount; i++)
            {
                int nexty = 52 * (i + 1);
                e.Graphics.DrawRectangle(p, 0, nexty, 900, startY);//绘制矩形边框
            }
            p.Dispose();
        }

        /// <summary>
        /// Same rule drawing, 52 px apart, on tableLayoutPanel5.
        /// </summary>
        private void tableLayoutPanel5_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            this.tableLayoutPanel5.GetType().GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
               System.Reflection.BindingFlags.NonPublic
               ).SetValue(this.tableLayoutPanel5, true, null);
            Pen p = new Pen(Color.Gray);
            float startY = 0.1f;
            for (int i = 0; i < fillCount; i++)
            {
                int nexty = 52 * (i + 1);
                e.Graphics.DrawRectangle(p, 0, nexty, 900, startY);//绘制矩形边框
            }
            p.Dispose();
        }

        /// <summary>
        /// Same rule drawing, with the rules 37 px apart to fit this panel's shorter rows.
        /// </summary>
        private void tableLayoutPanel6_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            this.tableLayoutPanel6.GetType().GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
               System.Reflection.BindingFlags.NonPublic
               ).SetValue(this.tableLayoutPanel6, true, null);
            Pen p = new Pen(Color.Gray);
            float startY = 0.1f;
            for (int i = 0; i < fillCount; i++)
            {
                int nexty = 37 * (i + 1);
                e.Graphics.DrawRectangle(p, 0, nexty, 900, startY);//绘制矩形边框
            }
            p.Dispose();
        }




        /// <summary>
        /// Replaces the clicked label's image with its Name shown as orange text.
        /// </summary>
        private void label32_Click(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            label.Image = null;
            label.Text = label.Name;
            label.ForeColor = Color.Orange;
        }


    }
}
