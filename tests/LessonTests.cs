/*
 * Checks the lesson screens against the database and the lesson services. Covered are opening a
 * lesson from the main list, the VIP limit on a row, downloading its video, ranking and paging a
 * lesson's dubs, watching one with its likes and comments, and the other lessons listed under 配音秀.
 * Rows, Texts and Url read what the form shows: the labels of a TableLayoutPanel, optionally
 * filtered by control name, and the main player's URL. Expected values mostly come from the same
 * services or SQLite queries, so the form is compared with the data it was built from.
 */
using AxWMPLib;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace NewConcept.Tests
{
    /// <summary>Open a lesson, download, a lesson's dubs, watch/like/comment, more lessons.</summary>
    public class LessonTests : Harness
    {
        /// <summary>
        /// Page 1 of ten dubs; the voaid is appended.
        /// </summary>
        const string Dubs = "http://voa.lessons.example/voa/UnicomApi?protocol=60001&pageCounts=10&pageNumber=1&voaid=";

        Label[] Rows(string table)
        {
            return Get<TableLayoutPanel>(table).Controls.OfType<Label>().ToArray();
        }

        /// <summary>
        /// Keeps labels whose Name starts with the prefix, such as labelName, labelScore or
        /// labelRank, in the table's control order.
        /// </summary>
        string[] Texts(string table, string prefix)
        {
            return Rows(table).Where(l => l.Name.StartsWith(prefix)).Select(l => l.Text).ToArray();
        }

        string Url()
        {
            return Get<AxWindowsMediaPlayer>("axWindowsMediaPlayer1").URL;
        }

        [Fact]
        public void OpenLessonOnceAndVipRow()
        {
            Open();
            // Cancel answers the VIP box, so the fourth row, 205004, opens nothing and stores no
            // sentences.
            Answers.Enqueue(DialogResult.Cancel);
            Click(Rows("tableLayoutPanel1")[3]);
            Assert.Equal(new[] { "体验结束，请充值VIP" }, Boxes);
            Assert.False(Get<Panel>("panel1").Visible);
            Assert.Equal(0L, Db("SELECT COUNT(*) FROM voaText WHERE voaId=205004"));

            long total = (long)JObject.Parse(Web("http://apps.lessons.example/api/textExamApi.jsp?voaid=205001"))["total"];
            // 205001 is opened, left with pictureBox18 and opened again. Its sentences must not be
            // duplicated: voaText and sentenceNum both equal the service's total.
            Click(Rows("tableLayoutPanel1")[0]);
            Click("pictureBox18");
            Click(Rows("tableLayoutPanel1")[0]);
            Assert.True(Get<Panel>("panel1").Visible);
            Assert.Equal("http://static.quabetix.cn/video/voa/205/205001.mp4", Url());
            Assert.Equal(Db("SELECT descCn FROM voa WHERE voaId=205001"), Get<Label>("label8").Text);
            Assert.Equal(total, Db("SELECT COUNT(*) FROM voaText WHERE voaId=205001"));
            Assert.Equal(total, Db("SELECT sentenceNum FROM voa WHERE voaId=205001"));
            Assert.Equal("Hello, I am Tom.", Db("SELECT sentence FROM voaText WHERE voaId=205001 AND paraId=1"));
            // Only the VIP box was shown across both openings.
            Assert.Single(Boxes);
        }

        [Fact]
        public void DownloadVideo()
        {
            Open();
            Click(Rows("tableLayoutPanel1")[0]);
            Assert.True(Get<Label>("label93").Visible);
            Click("label93");
            Assert.Equal(new[] { "下载成功！" }, Boxes);
            // The saved file must match the served file byte for byte.
            byte[] media = new WebClient().DownloadData("http://media.example/video/voa/205/205001.mp4");
            Assert.Equal(media, File.ReadAllBytes(Path.Combine(Dir, "save", "205001.mp4")));
            Assert.Equal(1L, Db("SELECT download FROM voa WHERE voaId=205001"));

            // Another row still offers download; back on 205001, the button is hidden once the
            // lesson is downloaded.
            Click("pictureBox18");
            Click(Rows("tableLayoutPanel1")[1]);
            Assert.True(Get<Label>("label93").Visible);
            Click("pictureBox18");
            Click(Rows("tableLayoutPanel1")[0]);
            Assert.False(Get<Label>("label93").Visible);
        }

        [Fact]
        public void LessonDubsRankedAndPaged()
        {
            Open();
            // After one label6 click, the first row is 205006, the lesson the two dubs below are
            // published for.
            Click("label6");
            Click(Rows("tableLayoutPanel1")[0]);
            Publish("1046", "xiaohong", "205006", 70);
            Publish("1101", "xiaogang", "205006", 85);
            Click("label9");
            Assert.True(Get<Panel>("panel4").Visible);
            // Dubs are ranked by score, 85 before 70, and both fit on one page, so each paging
            // button gives a box.
            Assert.Equal(new[] { "xiaogang", "xiaohong" }, Texts("tableLayoutPanel18", "labelName"));
            Assert.Equal(new[] { "总分:85", "总分:70" }, Texts("tableLayoutPanel18", "labelScore"));
            Click("label59");
            Click("label60");
            Assert.Equal(new[] { "已经是第一页了！", "已经是最后一页了！" }, Boxes);

            // Lesson 205001 has more than ten dubs: page 2 holds the rest, numbered from 11.
            Click("pictureBox18");
            // label3 leads back to 205001, which has more than ten dubs.
            Click("label3");
            Click(Rows("tableLayoutPanel1")[0]);
            Click("label9");
            Assert.Equal(10, Texts("tableLayoutPanel18", "labelName").Length);
            long counts = (long)JObject.Parse(Web(Dubs + "205001"))["Counts"];
            Click("label60");
            // Page 2 shows Counts minus ten dubs, ranked from 11. Another label60 gives the
            // last-page box, and label59 returns to rank 1.
            Assert.Equal(counts - 10, Texts("tableLayoutPanel18", "labelName").Length);
            Assert.Equal("11", Texts("tableLayoutPanel18", "labelRank")[0]);
            Click("label60");
            Assert.Equal("已经是最后一页了！", Boxes.Last());
            Click("label59");
            Assert.Equal("1", Texts("tableLayoutPanel18", "labelRank")[0]);
            // Three boxes: the two on 205006's single page and the one on 205001's last page.
            Assert.Equal(3, Boxes.Count);

            // from page 2 to the dubs of a lesson with one page
            Click("label60");
            Click("pictureBox18");
            Click("label6");
            Click(Rows("tableLayoutPanel1")[0]);
            Click("label9");
            // The new lesson's list starts at rank 1, so the page left open on 205001 does not
            // carry over.
            Assert.Equal(new[] { "1", "2" }, Texts("tableLayoutPanel18", "labelRank"));
        }

        [Fact]
        public void WatchLikeAndComment()
        {
            Open();
            LogIn("xiaoming", "123456");
            Click(Rows("tableLayoutPanel1")[0]);
            Click("label9");
            JToken dub = JObject.Parse(Web(Dubs + "205001"))["data"].First(d => (string)d["UserName"] == "xiaogang");
            // A dub's comments are fetched with its id as backId.
            string id = (string)dub["id"], comments = "http://comments.example/voa/UnicomApi?protocol=60001&backId=" + id;
            int likes = int.Parse((string)dub["agreeCount"]);
            string[] said = JObject.Parse(Web(comments))["data"].Select(c => (string)c["ShuoShuo"]).ToArray();
            Assert.NotEmpty(said);

            // Clicking the dub's name label opens panel17, playing the dub's video.
            Click(Rows("tableLayoutPanel18").First(l => l.Text == "xiaogang"));
            Assert.True(Get<Panel>("panel17").Visible);
            Assert.Equal("http://static.lessons.example/" + dub["videoUrl"], Url());
            Panel panel18 = Get<Panel>("panel18");
            Assert.Equal(said, panel18.Controls.OfType<Label>().Select(l => l.Text));
            Assert.Equal(likes.ToString(), Get<Label>("label64").Text);
            // The first comment moves left over 300 ms of pumping, so the comments scroll.
            int left = panel18.Controls[0].Left;
            Pump(300);
            Assert.True(panel18.Controls[0].Left < left);

            Click("pictureBox7");
            Assert.Equal((likes + 1).ToString(), Get<Label>("label64").Text);
            // The like is stored locally by dub id in table agree, and it also reaches the
            // service, which reports the new count in backList.
            Assert.Equal(id, Db("SELECT agree FROM agree"));
            Assert.Equal((likes + 1).ToString(), (string)JObject.Parse(Web(comments))["data"][0]["backList"][0]["agreeCount"]);
            // A second like on the same dub only shows a box and leaves the count as it was.
            Click("pictureBox7");
            Assert.Equal(new[] { "已经点过赞了！" }, Boxes);
            Assert.Equal((likes + 1).ToString(), Get<Label>("label64").Text);

            // & and # carry meaning in a URL, so this checks that the comment reaches the service
            // unchanged.
            Get<TextBox>("textBox2").Text = "Tom & Amy #1 读得真棒";
            Click("label63");
            Assert.Equal("Tom & Amy #1 读得真棒", panel18.Controls.OfType<Label>().Last().Text);
            Assert.Equal("", Get<TextBox>("textBox2").Text);
            JToken mine = JObject.Parse(Web(comments))["data"].Last;
            Assert.Equal("Tom & Amy #1 读得真棒", (string)mine["ShuoShuo"]);
            Assert.Equal("xiaoming", (string)mine["UserName"]);

            // A comment of spaces only is refused and adds no label, so the count stays at the
            // original comments plus the one posted.
            Get<TextBox>("textBox2").Text = "  ";
            Click("label63");
            Assert.Equal("评论内容不能为空！", Boxes.Last());
            Assert.Equal(said.Length + 1, panel18.Controls.Count);

            // another dub from 排行 scrolls only its own comments (none: "好")
            Click("label9");
            // lili's dub shows only its own comment, none of xiaogang's.
            Click(Rows("tableLayoutPanel18").First(l => l.Text == "lili"));
            Assert.Equal(new[] { "好" }, panel18.Controls.OfType<Label>().Select(l => l.Text));
        }

        [Fact]
        public void MoreLessonsOpen()
        {
            Open();
            // Maps each list label's text (Chinese title, two line breaks, title) to its voaId;
            // char(13,10,13,10) builds the two line breaks. ToDictionary throws if two lessons
            // share a label text.
            var book = sqlitehelper.GetDataTable(sqlitehelper.connStr, System.Data.CommandType.Text,
                "SELECT titleCn || char(13,10,13,10) || title, voaId FROM voa WHERE category=205").Rows
                .Cast<System.Data.DataRow>().ToDictionary(r => (string)r[0], r => r[1].ToString());
            Click(Rows("tableLayoutPanel1")[0]);
            Click("label7");
            Assert.True(Get<Panel>("panel5").Visible);
            // From 205001, 配音秀 lists the five lessons after it.
            Assert.Equal(new[] { "205002", "205003", "205004", "205005", "205006" }, Rows("tableLayoutPanel2").Select(l => book[l.Text]));
            Click(Rows("tableLayoutPanel2")[2]);
            // Opening 205004 from this list hides the dubs panel and loads the lesson with its
            // sentences, with no VIP box, as Assert.Empty below shows.
            Assert.False(Get<Panel>("panel4").Visible);
            Assert.Equal("http://static.quabetix.cn/video/voa/205/205004.mp4", Url());
            Assert.Equal(Db("SELECT descCn FROM voa WHERE voaId=205004"), Get<Label>("label8").Text);
            Assert.NotEqual(0L, Db("SELECT sentenceNum FROM voa WHERE voaId=205004"));

            // label61 replaces the list with five other distinct lessons, none of them the open
            // one.
            Click("label61");
            string[] others = Rows("tableLayoutPanel2").Select(l => book[l.Text]).ToArray();
            Assert.Equal(5, others.Distinct().Count());
            Assert.DoesNotContain("205004", others);
            Click(Rows("tableLayoutPanel2")[4]);
            Assert.False(Get<Panel>("panel4").Visible);
            Assert.Equal("http://static.quabetix.cn/video/voa/205/" + others[4] + ".mp4", Url());
            Assert.Empty(Boxes);

            // from 205011, near the end of the book, 配音秀 lists the one lesson after it
            Click("pictureBox18");
            // Two label6 clicks from the first page put 205011 in the first row.
            Click("label6");
            Click("label6");
            Click(Rows("tableLayoutPanel1")[0]);
            Click("label7");
            Assert.Equal(new[] { "205012" }, Rows("tableLayoutPanel2").Select(l => book[l.Text]));
        }
    }
}
