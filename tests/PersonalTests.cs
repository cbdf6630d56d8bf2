/*
 * Checks the signed-in user's screens. Covered are the ranking with its periods and pages, the
 * 我的配音 lists of published dubs, drafts and downloads with their delete icons, and applying to a
 * study group and chatting in it. Test data is set up through Publish, direct SQLite writes and
 * files under save, matching what the form itself leaves. Results are read from labels, players
 * and the message boxes Harness collects.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NewConcept.Tests
{
    /// <summary>Ranking, my dubbing, study group and its chat.</summary>
    public class PersonalTests : Harness
    {
        string[] Texts(string panel)
        {
            return Get<TableLayoutPanel>(panel).Controls.OfType<Label>().Select(l => l.Text).ToArray();
        }

        Label[] Items()
        {
            return Get<TableLayoutPanel>("tableLayoutPanel3").Controls.OfType<Label>().ToArray();
        }

        Control DeleteIcon(int row)
        {
            TableLayoutPanel t = Get<TableLayoutPanel>("tableLayoutPanel3");
            // Column 2 of tableLayoutPanel3 holds the delete icons; ElementAt picks the row-th in
            // control order.
            return t.Controls.Cast<Control>().Where(c => t.GetColumn(c) == 2).ElementAt(row);
        }

        [Fact]
        public void Ranking()
        {
            Open();
            Click("label84");
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);

            // lele's two dubs, 100 and 99, make 总分199 and an average of 199 / 2 = 99.5; dongdong
            // has one dub of 70.
            Publish("1108", "lele", "205002", 100);
            Publish("1108", "lele", "205003", 99);
            Publish("1107", "dongdong", "205002", 70);
            LogIn("lele", "888888");
            Click("label84");
            Assert.Equal("lele", Get<Label>("label57").Text);
            Assert.Equal("配音数:2", Get<Label>("label87").Text);
            Assert.Equal("总分199", Get<Label>("label86").Text);
            Assert.Equal("平均分:99.5", Get<Label>("label58").Text);
            string[] rows = Texts("tableLayoutPanel6");
            // With five labels per account, a name at index i has its rank at i - 1 and its score,
            // average and count at i + 1 to i + 3.
            Assert.Equal(50, rows.Length); // ten rows of rank, name, score, average, count
            int lele = Array.IndexOf(rows, "lele"), dongdong = Array.IndexOf(rows, "dongdong");
            Assert.True(lele >= 0 && lele < dongdong);
            // The list shows averages with two decimals, 99.50, while the header shows 99.5.
            Assert.Equal(new[] { "总分:199", "平均分:99.50", "配音数:2" }, rows.Skip(lele + 1).Take(3));
            Assert.Equal(new[] { "总分:70", "平均分:70.00", "配音数:1" }, rows.Skip(dongdong + 1).Take(3));
            Assert.Equal("排名:" + rows[lele - 1], Get<Label>("label54").Text);
            // label62 shows the top account's name, the table's second label.
            Assert.Equal(rows[1], Get<Label>("label62").Text);
            int[] scores = rows.Where(t => t.StartsWith("总分:")).Select(t => int.Parse(t.Substring(3))).ToArray();
            // Totals must be in descending order.
            Assert.Equal(scores.OrderByDescending(s => s), scores);

            // week, then month: lele's dub of ten days ago (70) counts only in the month
            ComboBox period = Get<ComboBox>("comboBox4");
            period.SelectedItem = "本周";
            Assert.Equal("总分199", Get<Label>("label86").Text);
            period.SelectedItem = "本月";
            // The month adds the older 70: 3 dubs, 199 + 70 = 269, and an average of 269 / 3 =
            // 89.667 to three decimals.
            Assert.Equal("配音数:3", Get<Label>("label87").Text);
            Assert.Equal("总分269", Get<Label>("label86").Text);
            Assert.Equal("平均分:89.667", Get<Label>("label58").Text);

            // On page 1, the previous button only gives a box.
            Click("label56");
            Assert.Equal("没有数据了", Boxes.Last());
            Click("label55");
            // Page 2 starts at rank 11; next again gives a box, the third in all.
            Assert.Equal(2 * 5, Texts("tableLayoutPanel6").Length); // 12 accounts: page 2 holds two
            Assert.Equal("11", Texts("tableLayoutPanel6")[0]);
            Click("label55");
            Assert.Equal(3, Boxes.Count);
            Assert.Equal("没有数据了", Boxes.Last());
            Click("label56");
            Assert.Equal("1", Texts("tableLayoutPanel6")[0]);

            // another period, or the ranking opened again, starts on page 1 and pages from there
            Click("label55");
            period.SelectedItem = "本周";
            Click("label55");
            Assert.Equal("11", Texts("tableLayoutPanel6")[0]);
            Click("label84");
            Click("label55");
            Click("label84");
            Assert.Equal("1", Texts("tableLayoutPanel6")[0]);
            Click("label55");
            Assert.Equal("11", Texts("tableLayoutPanel6")[0]);
        }

        [Fact]
        public void MyDubbing()
        {
            Open();
            // Cleared so that later assertions count only this part's boxes.
            Click("button6");
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);
            Boxes.Clear();

            // published: haohao's dub of 205001 at start plus one published now
            Publish("1105", "haohao", "205002", 88);
            LogIn("haohao", "555555");
            Click("button6");
            // The new dub for 205002 comes first.
            Assert.Equal(2, Items().Length);
            Assert.StartsWith((string)Db("SELECT titleCn FROM voa WHERE voaId=205002"), Items()[0].Text);
            Click(Items()[0]);
            Assert.Matches(@"^http://static\.quabetix\.cn/voa/dub/\d+/205002\.mp4$", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1").URL);
            // The first delete is cancelled and keeps both rows. The second is confirmed with OK
            // and leaves one, and the service then counts one work.
            Answers.Enqueue(DialogResult.Cancel);
            Click(DeleteIcon(0));
            Assert.Equal(2, Items().Length);
            Click(DeleteIcon(0));
            Assert.Equal(new[] { "是否确认要删除？", "是否确认要删除？" }, Boxes);
            Assert.Single(Items());
            Assert.Contains("\"count\":1", Web("http://voa.quabetix.cn/voa/getTalkShowOtherWorks.jsp?uid=1105").Replace(" ", ""));

            // a draft: its row and its folder of recordings, as label25_Click saves them
            string folder = Guid.NewGuid().ToString();
            Directory.CreateDirectory(Path.Combine(Dir, "save", folder));
            // Three one-second silent recordings, one per sentence, named like the lesson's
            // sentence files.
            for (int n = 1; n <= 3; n++)
            {
                File.WriteAllBytes(Path.Combine(Dir, "save", folder, "205001_" + n + "_1.wav"), File.ReadAllBytes(Mic(0, 1)));
            }
            Db("UPDATE voa SET sentenceNum=3 WHERE voaId=205001");
            // num 3 with sentenceNum 3 gives 进度：3/3 in the row.
            Db("INSERT INTO draft_box(voa_id, file, num, start, time) VALUES (205001, '" + folder + "', 3, '0.5,3.2,6.0', '2026-01-01 10:00:00')");
            Click("label51");
            Assert.StartsWith((string)Db("SELECT titleCn FROM voa WHERE voaId=205001") + "\r\n进度：3/3", Items().Single().Text);
            Click(Items()[0]);
            // The replay timer of the first opening, read before the second opening.
            System.Timers.Timer first = Get<System.Timers.Timer>("time");
            Click(Items()[0]);
            Assert.False(first.Enabled); // opened again, the draft's first replay stops
            Assert.EndsWith("/205/205001.mp3", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2").URL);
            // Player 3 must get a recording from the draft's folder within five seconds.
            Assert.True(Until(() => (Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer3").URL ?? "").Contains(folder), 5000));
            // Deleting a draft removes its row and its folder.
            Click(DeleteIcon(0));
            Assert.Empty(Items());
            Assert.Null(Db("SELECT id FROM draft_box"));
            Assert.False(Directory.Exists(Path.Combine(Dir, "save", folder)));

            // a downloaded lesson, as label93_Click leaves it
            string video = Path.Combine(Dir, "save", "205003.mp4");
            File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
            Db("UPDATE voa SET download=1 WHERE voaId=205003");
            Click("label53");
            Assert.StartsWith((string)Db("SELECT title FROM voa WHERE voaId=205003"), Items().Single().Text);
            Click(Items()[0]);
            // The downloaded lesson plays from the local file with sound on.
            Assert.EndsWith("save\\205003.mp4", Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1").URL);
            Assert.False(Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1").settings.mute);
            // Deleting clears the download flag and removes the file.
            Click(DeleteIcon(0));
            Assert.Empty(Items());
            Assert.Equal(0L, Db("SELECT download FROM voa WHERE voaId=205003"));
            Assert.False(File.Exists(video));
        }

        [Fact]
        public void StudyGroupAndChat()
        {
            Open();
            LogIn("meimei", "666666");
            Click("button8");
            Label state = Get<Label>("label39");
            Assert.Equal("申请加入", state.Text);
            // The first click shows the reason box; submitting it empty gives a box.
            Click(state);
            Assert.True(Get<TextBox>("textBox1").Visible);
            Click("label49");
            Assert.Equal(new[] { "请输入加群理由" }, Boxes);
            Click(state);
            Get<TextBox>("textBox1").Text = "我想练口语";
            Click("label49");
            // With a reason, the state becomes 审核中, and reopening the group keeps it.
            Assert.Equal("审核中", state.Text);
            Click("button8");
            Assert.Equal("审核中", state.Text);

            // After the group service records status 1 for uid 1106 in group 9971, reopening shows
            // 进入聊天.
            Web("http://api.quabetix.cn/stub/group?uid=1106&groupid=9971&status=1");
            Click("button8");
            Assert.Equal("进入聊天", state.Text);
            Click(state);
            ChatRoom chat = Application.OpenForms.OfType<ChatRoom>().Single();
            // A second click reuses the open chat room instead of opening another.
            Click(state);
            Assert.Same(chat, Application.OpenForms.OfType<ChatRoom>().Single());
            ListBox messages = Get<ListBox>(chat, "listBox1");
            Assert.Contains(messages.Items.Cast<string>(), m => m.Contains("欢迎大家来学习群"));
            Get<TextBox>(chat, "textBox1").Text = "大家好，我是美美";
            Click(Get<Control>(chat, "button1"));
            // A sent message is shown as the user name, then ：, then the text.
            Assert.EndsWith("：大家好，我是美美", messages.Items.Cast<string>().Last());
            Assert.StartsWith("meimei", messages.Items.Cast<string>().Last());
            // The empty-reason box is the only box in this test.
            Assert.Single(Boxes);
        }
    }
}
