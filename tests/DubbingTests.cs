/*
 * Drives the dubbing screen of the real main form. Tests log in, open lesson 205001 from the first
 * row of the list, then record, score, preview, publish and save drafts by clicking named
 * controls. Mic feeds the recorder, so a 3000 tone scores 70 and silence scores 0 here. Dub waits
 * for the countdown label to show a score. PlaysSentence checks that play buttons return at once
 * and that the video then pauses. Results are read from labels, player URLs, the message boxes
 * Harness collects, the SQLite database and the services over HTTP.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewConcept.Tests
{
    /// <summary>Dubbing, publish and save a dub, sentence training.</summary>
    public class DubbingTests : Harness, IDisposable
    {
        /// <summary>
        /// xUnit disposes through IDisposable, and redeclaring the interface here routes that call
        /// to this method. It clears the microphone variable first, because the variable is
        /// process-wide and would otherwise hand Mic's file to the next test; then it runs
        /// Harness.Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("STUB_MIC", null);
            Dispose();
        }

        /// <summary>Logs in and opens lesson 205001 (first row of the list).</summary>
        void OpenLesson()
        {
            Open();
            LogIn("xiaoming", "123456");
            Click(Get<TableLayoutPanel>("tableLayoutPanel1").Controls.OfType<Label>().First());
            // Until pumps for up to ten seconds until voaText holds 205001's three sentences.
            // COUNT comes back from SQLite as a long, so it is compared through ToString.
            Assert.True(Until(() => Db("SELECT count(*) FROM voaText WHERE voaId=205001").ToString() == "3"));
        }

        /// <summary>Records the current sentence (label13 once the sentences are loaded), does what is given during the countdown, and waits for its score.</summary>
        string Dub(Action during = null)
        {
            Label countdown = Get<Label>("label16");
            // Cleared so that a score left from an earlier recording, which also ends in 分, cannot
            // satisfy the wait below.
            countdown.Text = "";
            bool offThread = false;
            // Sets the flag if any text change arrives on a thread other than the one that created
            // the label.
            EventHandler check = (sender, e) => offThread |= countdown.InvokeRequired;
            countdown.TextChanged += check;
            // during runs right after this click and before the wait for the score, which is how
            // tests preview or move the player mid-recording.
            Click("label13");
            during?.Invoke();
            // Up to 20 seconds for the countdown to finish and show a score such as 70分.
            Assert.True(Until(() => countdown.Text.EndsWith("分"), 20000));
            countdown.TextChanged -= check;
            Assert.False(offThread); // the countdown ticks on the form's thread
            return countdown.Text;
        }

        /// <summary>Clicks each at once (no click waits for its sentence), then sees the video pause after end.</summary>
        void PlaysSentence(double end, params Control[] plays)
        {
            AxWMPLib.AxWindowsMediaPlayer video = Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1");
            foreach (Control play in plays)
            {
                // Each click must return within one second, so playing a sentence cannot hold the
                // UI thread until the sentence ends.
                DateTime clicked = DateTime.Now;
                Click(play);
                Assert.True(DateTime.Now - clicked < TimeSpan.FromSeconds(1));
            }
            // Then up to five seconds for the video to pass the sentence's end, e.g. 2.9 s for
            // sentence 1 of 205001.
            Assert.True(Until(() => video.Ctlcontrols.currentPosition > end, 5000));
            // After 200 ms of pumping the position is sampled, and it must be exactly the same 300
            // ms later, which only holds once playback has stopped.
            Pump(200);
            double paused = video.Ctlcontrols.currentPosition;
            Pump(300);
            Assert.Equal(paused, video.Ctlcontrols.currentPosition);
        }

        [Fact]
        public void DubScoresRecordingAndPreviews()
        {
            // Without a login the record button only shows the login prompt. That form is
            // disposed, and OpenLesson makes a new one, replacing Form.
            Open();
            Click("label13");
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);
            Form.Dispose();

            OpenLesson();
            string records = "http://ai.learning.example/management/getVoaTestRecord.jsp?userId=928&newsid=205001";
            // Scoring records for user 928 on 205001 before any recording; the last assertion
            // expects three more.
            int scored = (int)JObject.Parse(Web(records))["size"];
            // The first click on label13 opens dubbing on sentence 1; the click inside Dub then
            // records.
            Click("label13");
            Assert.Equal("Hello, I am Tom.", Get<Label>("label8").Text);
            // 听原音 returns at once and pauses the video after the sentence (0.5 to 2.9 s)
            PlaysSentence(2.9, Get<Control>("label17"));
            // Mic(0) clears STUB_MIC, yet the silent recording is still written as 205001_1_1.wav,
            // whose middle number is the sentence.
            Mic(0);
            Assert.Equal("0分", Dub());
            Assert.True(File.Exists(Path.Combine(Dir, "audio", "205001_1_1.wav")));
            Mic(3000);
            Assert.Equal("70分", Dub());
            // label12 moves to sentence 2, so the next recording is 205001_2_1.wav; label18,
            // clicked during it, starts a preview while recording.
            Click("label12");
            Assert.Equal("70分", Dub(() => Click("label18")));

            AxWMPLib.AxWindowsMediaPlayer player = Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2");
            Click("label17");
            // label17 now points player 2 at sentence 2's recording.
            Assert.EndsWith("205001_2_1.wav", player.URL);
            Click("label18");
            // These figures agree with the dubs so far: 70% is the last score, and 67% is two of
            // the lesson's three sentences recorded (2 / 3 rounded).
            Assert.Equal("准确度：70%", Get<Label>("label21").Text);
            Assert.Equal("完整度：67%", Get<Label>("label22").Text);
            Assert.Equal("流畅度：86%", Get<Label>("label23").Text);
            // the preview's timer stops at the end of the lesson's sound
            player.Ctlcontrols.currentPosition = player.currentMedia.duration;
            Assert.True(Until(() => !Get<System.Timers.Timer>("time").Enabled, 3000));
            // From sentence 2, the first label11 goes back to sentence 1, and the second has
            // nowhere to go, so a box reports it.
            Click("label11");
            Click("label11");
            Assert.Equal("前边没有数据了!", Boxes.Last());

            // a second lesson from 配音秀, sentence 1 recorded twice, the second time as a preview ends:
            // preview, publish and draft hold only it
            Click("label7");
            // The first row of the 配音秀 list is 205002, which has four sentences.
            Click(Get<TableLayoutPanel>("tableLayoutPanel2").Controls.OfType<Label>().First());
            Assert.True(Until(() => Db("SELECT count(*) FROM voaText WHERE voaId=205002").ToString() == "4"));
            // The countdown label stays hidden when the lesson opens.
            Assert.False(Get<Label>("label16").Visible);
            Click("label13");
            Assert.Equal("录音", Get<Label>("label13").Tag);
            Mic(0);
            // Sentence 1 is recorded silent, a preview starts, and the sentence is recorded again
            // while the preview is moved to its end; the second recording scores 0.
            Dub();
            Click("label18");
            Assert.Equal("0分", Dub(() => player.Ctlcontrols.currentPosition = player.currentMedia.duration));
            Click("label18");
            // 25% agrees with one of 205002's four sentences recorded, the second recording
            // replacing the first.
            Assert.Equal("准确度：0%", Get<Label>("label21").Text);
            Assert.Equal("完整度：25%", Get<Label>("label22").Text);
            Click("label24");
            Assert.Equal("配音发布成功！", Boxes.Last());
            // Single fails if xiaoming has no dub, or more than one, listed for 205002.
            JToken dub = JObject.Parse(Web("http://voa.lessons.example/voa/UnicomApi?voaid=205002&protocol=60001&pageNumber=1&pageCounts=50"))["data"].Single(d => (string)d["UserName"] == "xiaoming");
            Assert.Equal("0", (string)dub["score"]);
            Click("label25");
            // SQLite's || joins the draft's sentence count and start time as 1|0.5.
            Assert.Equal("1|0.5", Db("SELECT num || '|' || start FROM draft_box WHERE voa_id=205002"));

            // a downloaded lesson from 我的配音 starts its own dub; 205001 was scored once per recording
            File.WriteAllBytes(Path.Combine(Dir, "save", "205003.mp4"), new byte[] { 1 });
            Db("UPDATE voa SET download=1 WHERE voaId=205003");
            Click("button6");
            Click("label53");
            Click(Get<TableLayoutPanel>("tableLayoutPanel3").Controls.OfType<Label>().Single());
            Click("label13");
            Assert.Equal(Db("SELECT sentence FROM voaText WHERE voaId=205003 AND paraId=1"), Get<Label>("label8").Text);
            // Only the three 205001 recordings count here, because the 205002 dubs carry another
            // newsid.
            Assert.Equal(scored + 3, (int)JObject.Parse(Web(records))["size"]);
        }

        [Fact]
        public void PublishAndSaveDub()
        {
            OpenLesson();
            Click("label13");
            // One 3000 recording of sentence 1 scores 70; label18 previews it and label24
            // publishes it.
            Mic(3000);
            Dub();
            Click("label18");
            Click("label24");
            Assert.Equal("配音发布成功！", Boxes.Last());
            string dubs = Web("http://voa.lessons.example/voa/UnicomApi?voaid=205001&protocol=60001&pageNumber=1&pageCounts=50");
            // Matches the service's JSON text as formatted, so field order and the space after
            // each colon are part of the check.
            Assert.Matches("\"UserName\": \"xiaoming\", \"Userid\": \"928\", \"score\": \"70\"", dubs);

            Click("label25");
            Assert.Equal("保存成功！", Boxes.Last());
            // draft_box.file names the folder under save that holds the draft's recordings.
            string file = (string)Db("SELECT file FROM draft_box WHERE voa_id=205001 AND num=1");
            Assert.True(File.Exists(Path.Combine(Dir, "save", file, "205001_1_1.wav")));
        }

        [Fact]
        public void SentenceTraining()
        {
            OpenLesson();
            Click("label132");
            // Three controls per sentence: the sentence or its words at 3k, and its buttons at 3k
            // + 2. Rows 2, 5 and 8 therefore hold the buttons of sentences 1, 2 and 3.
            Control[] rows = Get<TableLayoutPanel>("tableLayoutPanel9").Controls.Cast<Control>().ToArray();
            Assert.Equal(9, rows.Length);
            Assert.Equal("   3.  Nice to meet you.", rows[6].Controls[0].Text);

            // In a button row, index 2 plays, 3 records (one click starts, the next stops), 4
            // replays, 5 publishes and 6 shows the score.
            Control[] buttons = rows[8].Controls.Cast<Control>().ToArray();
            // 播放 on a row and in the header returns at once; the video pauses after the header's sentence
            PlaysSentence(2.9, buttons[2], Get<Control>("label136"));
            Click(buttons[4]);
            Click("label134");
            // Replay on a row and in the header, before any recording, each give the same box.
            Assert.Equal(new[] { "请先进行评测！", "请先进行评测！" }, Boxes);

            // a row (sentence 2), then the header on sentence 1: each keeps its own recording
            Mic(3000);
            Control[] second = rows[5].Controls.Cast<Control>().ToArray();
            // Two clicks start and stop sentence 2's recording at 3000.
            Click(second[3]);
            Click(second[3]);
            string file = Path.Combine(Dir, "audio", "205001_2_1.wav");
            byte[] row = File.ReadAllBytes(file);
            Mic(0);
            Click("label135");
            Click("label135");
            // The header's silent recording is of sentence 1, so sentence 2's file must be
            // unchanged byte for byte.
            Assert.Equal(row, File.ReadAllBytes(file));
            // offline, a row's 回听 plays its local recording
            Net.Down = "ai.learning.example";
            Click(second[4]);
            Assert.EndsWith("205001_2_1.wav", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2").URL);
            Net.Down = null;
            Click("label134");
            Assert.EndsWith("205001_1_1.wav", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2").URL);

            Mic(3000);
            buttons = rows[2].Controls.Cast<Control>().ToArray();
            Click(buttons[3]);
            Click(buttons[3]);
            // Skip(1) drops the row's first label, leaving sentence 1's four words, all green
            // after a 70.
            Label[] words = rows[0].Controls.OfType<Label>().Skip(1).ToArray();
            Assert.Equal(new[] { "Hello", "I", "am", "Tom" }, words.Select(w => w.Text));
            Assert.All(words, w => Assert.Equal(System.Drawing.Color.Green, w.ForeColor));
            Assert.Equal("70分", rows[2].Controls[6].Text);
            Click(rows[2].Controls[5]);
            Assert.Equal("已经成功发布到排行榜", Boxes.Last());
            Click(buttons[4]);
            // Once published, replay loads the uploaded recording under user 928 rather than the
            // local file.
            Assert.StartsWith("http://userspeech.learning.example/voa/speech/928/", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2").URL);

            // label137 and label138 step through sentences. label133 reads 3/3 on the last one,
            // and one more step gives the other boundary box.
            Click("label137");
            Assert.Equal("前边没有数据了!", Boxes.Last());
            Click("label138");
            Click("label138");
            Assert.Equal("3/3", Get<Label>("label133").Text);
            Click("label138");
            Assert.Equal("后边没有数据了!", Boxes.Last());
            Mic(0);
            Click("label135");
            Click("label135");
            // A silent header recording on sentence 3 scores 0 and turns each of its four words
            // red.
            Assert.Equal("当前评测成绩为：0分", Get<Label>("label141").Text);
            Assert.All(Get<TableLayoutPanel>("tableLayoutPanel8").Controls.OfType<Label>(), w => Assert.Equal(System.Drawing.Color.Red, w.ForeColor));
            Assert.Equal(4, Get<TableLayoutPanel>("tableLayoutPanel8").Controls.Count);
            Click("label134");
            Assert.EndsWith("205001_3_1.wav", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2").URL);
            // Five boxes in all: the two evaluation prompts, the publish message and the two
            // boundary messages.
            Assert.Equal(5, Boxes.Count);

            // opened again, the header shows the plain first sentence and no score
            Click("label132");
            // tableLayoutPanel8 goes back to holding only the plain label139.
            Assert.Equal(new Control[] { Get<Label>("label139") }, Get<TableLayoutPanel>("tableLayoutPanel8").Controls.Cast<Control>());
            Assert.False(Get<Label>("label141").Visible);
        }
    }
}
