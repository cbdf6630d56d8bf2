/*
 * Exercises the word-study side of the form: the unit grid, a unit's paged word list, the word
 * card with audio, new-word marking and microphone scoring, the multiple-choice challenge whose
 * results go to the exam service, syncing progress into word_break and levelsNumber, and the
 * new-word book. Words logs in and opens a book in word mode, and Challenge answers a whole unit's
 * quiz, reading the expected words and their order from talk_show_words. The tests compare the
 * panels with the database and with what the web services hold. Member access is switched on
 * through the VIP flag only inside try blocks and reset in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewConcept.Tests
{
    /// <summary>Word units, a unit's words, word cards, challenge, sync, new words.</summary>
    public class WordTests : Harness
    {
        /// <summary>
        /// Finds a unit label by its exact caption; Single fails the test when no label, or more
        /// than one, has that caption.
        /// </summary>
        Label Unit(int n)
        {
            return Get<TableLayoutPanel>("tableLayoutPanel13").Controls.OfType<Label>().Single(l => l.Text == "Unit" + n);
        }

        /// <summary>Logs in, opens book 205 in word mode and, when unit > 0, that unit's word list.</summary>
        void Words(int unit, string user = "xiaoming", string password = "123456")
        {
            Open();
            LogIn(user, password);
            // button3 switches to word mode and pictureBox8 picks book 205.
            Click("button3");
            Click("pictureBox8");
            if (unit > 0) Click(Unit(unit));
        }

        string[] Texts(string panel)
        {
            return Get<TableLayoutPanel>(panel).Controls.OfType<Label>().Select(l => l.Text).ToArray();
        }

        /// <summary>Answers every question of unit 1 of the open book, the first `wrong` of them wrongly (with `again`, then clicks another option too); returns the answers given.</summary>
        string[] Challenge(int wrong, int book = 205, bool again = false)
        {
            var given = new System.Collections.Generic.List<string>();
            Click("label29");
            TableLayoutPanel quiz = Get<TableLayoutPanel>("tableLayoutPanel16");
            // Db returns COUNT as a long, and the loop runs once for each word of unit 1 in that
            // book.
            long count = (long)Db("SELECT COUNT(1) FROM talk_show_words WHERE book_id=" + book + " AND unit_id=1");
            for (int q = 0; q < count; q++)
            {
                Label[] rows = quiz.Controls.OfType<Label>().ToArray();
                // Every question shows five labels; row 0 is the word, which must match the word
                // at offset q in the same query order.
                Assert.Equal(5, rows.Length);
                Assert.Equal((string)Db("SELECT word FROM talk_show_words WHERE book_id=" + book + " AND unit_id=1 LIMIT " + q + ",1"), rows[0].Text);
                // labelExp1 is the option holding the correct answer, and a wrong answer is the
                // first other option after the word.
                Label right = Get<Label>("labelExp1");
                Assert.Contains(right, rows);
                Label answer = q < wrong ? rows.Skip(1).First(l => l.Text != right.Text) : right;
                given.Add(answer.Text);
                Click(answer);
                // With again, a second option is clicked after the answer; the callers expect only
                // the first click to count.
                if (again) Click(rows.Skip(1).First(l => l.Text != answer.Text));
                // Right after answering, label40 reads q + 1 over the count, for example 3/12 on
                // the third of twelve questions.
                Assert.Equal(q + 1 + "/" + count, Get<Label>("label40").Text);
                // The last label moves on to the next question.
                Click(quiz.Controls.OfType<Label>().Last());
            }
            return given.ToArray();
        }

        [Fact]
        public void Units()
        {
            Words(0);
            // As a normal user, Unit2 of book 205 is refused with the VIP message.
            Assert.Equal("1年级上（新起点）共22个单词", Get<Label>("label28").Text);
            Assert.Equal(3, Get<TableLayoutPanel>("tableLayoutPanel13").Controls.Count);
            Click(Unit(2));
            Assert.Equal(new[] { "体验结束，请充值VIP" }, Boxes);

            Click("button9");
            // passNums=2 marks two units passed for account 928; after logging in again with VIP
            // on, reopening the book reads that value into jooPassNums.
            Db("UPDATE levelsNumber SET passNums=2 WHERE uid=928 AND bookID=205");
            try
            {
                Web("http://api.quabetix.cn/stub/vip?uid=928&vip=1");
                LogIn("xiaoming", "123456");
                Click("pictureBox8");
            }
            finally
            {
                Web("http://api.quabetix.cn/stub/vip?uid=928&vip=0");
            }
            Assert.Equal(2, Get<int>("jooPassNums"));
            Click(Unit(3));
            // Boxes still holds only the earlier refusal, so Unit3 opened without a message.
            Assert.Single(Boxes);
            Assert.Equal("Unit3单词", Get<Label>("label30").Text.Trim());
            // The word list shows three labels per word, so 15 labels mean five words in unit 3.
            Assert.Equal(5, Texts("tableLayoutPanel14").Length / 3);

            // a member opens the unit of another book (2年级上, book 207)
            Click("button3");
            Click("pictureBox10");
            Assert.Equal("2年级上（新起点）共2个单词", Get<Label>("label28").Text);
            Click(Unit(1));
            // Filtering on '.' keeps the numbered word labels, as pronunciations and meanings not
            // yet revealed carry no dot.
            Assert.Equal(new[] { "1.cat", "2.dog" }, Texts("tableLayoutPanel14").Where(t => t.Contains('.')));
        }

        [Fact]
        public void UnitWords()
        {
            // Of the two word_break rows for book 205, the one for word 3 has 0 in its second
            // column and the one for word 4 has 1; only 3.eye is expected in red.
            Db("INSERT INTO word_break VALUES (3, 0, 'x', 'W', 1, '2024-03-01', 205), (4, 1, 'y', 'W', 1, '2024-03-01', 205)");
            Words(1);
            Assert.True(Get<Panel>("panel7").Visible);
            Label[] rows = Get<TableLayoutPanel>("tableLayoutPanel14").Controls.OfType<Label>().ToArray();
            // Ten words of three labels each: number and word, pronunciation, meaning.
            Assert.Equal(30, rows.Length);
            Assert.Equal("1.hello", rows[0].Text);
            Assert.Equal("[həˈləʊ]", rows[1].Text);
            Assert.Equal(new[] { "3.eye" }, rows.Where(l => l.ForeColor == System.Drawing.Color.Red).Select(l => l.Text));

            // Clicking the third label reveals the meaning in place.
            Click(rows[2]);
            Assert.Equal("int. 你好", rows[2].Text);

            // label71 goes back and label73 forward; page 1 has no previous page, and page 2 holds
            // words 11 and 12, after which label73 refuses once more and hides.
            Click("label71");
            Assert.Equal(new[] { "没有数据了!" }, Boxes);
            Click("label73");
            Assert.Equal(new[] { "11.one", "12.two" }, Texts("tableLayoutPanel14").Where(t => t.Contains('.')).Take(2));
            Click("label73");
            Assert.Equal(2, Boxes.Count);
            Assert.False(Get<Label>("label73").Visible);
            Click("label71");
            Assert.Equal("1.hello", Texts("tableLayoutPanel14")[0]);
            Click("label31");
            Assert.False(Get<Panel>("panel7").Visible);
        }

        [Fact]
        public void Cards()
        {
            Words(1);
            Click("label27");
            Assert.True(Get<Panel>("panel9").Visible);
            // Cards run through all 12 words of unit 1; label35 steps forward, label34 back, and
            // stepping back from card 1 shows the no-data message and stays at 1/12.
            Assert.Equal("1/12", Get<Label>("label36").Text);
            Assert.Equal("hello", Get<Label>("label74").Text);
            Click("label35");
            Assert.Equal("2/12", Get<Label>("label36").Text);
            Assert.Equal("face", Get<Label>("label74").Text);
            Assert.Equal("洗洗你的脸。", Get<Label>("label80").Text);
            Click("label34");
            Click("label34");
            Assert.Equal(new[] { "没有数据了!" }, Boxes);
            Assert.Equal("1/12", Get<Label>("label36").Text);

            var player = Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer2");
            Click("label75");
            // The dictionary service's reply for hello holds the audio URL the player must load.
            string dictionary = Web("http://word.dictionary-service.example/words/apiWord.jsp?q=hello");
            Assert.Contains("<audio>" + player.URL + "</audio>", dictionary);
            Click("label81");
            // label81 plays the example sentence, whose audio URL is stored in talk_show_words.
            Assert.Equal(Db("SELECT Sentence_audio FROM talk_show_words WHERE word='hello'"), player.URL);

            Click("label43");
            // label43 adds the word to newword with its pronunciation stored URL-encoded, and a
            // second click removes it.
            Assert.Equal(1L, Db("SELECT COUNT(1) FROM newword WHERE word='hello' AND pron='h%C9%99%CB%88l%C9%99%CA%8A'"));
            Click("label43");
            Assert.Equal(0L, Db("SELECT COUNT(1) FROM newword"));

            // the microphone hears a steady tone (amplitude 3000): every word scores 3.5
            Mic(3000, 1);
            // The current directory is moved to the temp folder while recording and restored to
            // Dir in finally, together with clearing STUB_MIC.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                // The first click starts recording and changes the caption to 评测; the second stops
                // it and sends it for scoring.
                Click("label82");
                Assert.Equal("评测", Get<Label>("label82").Text);
                Click("label82");
            }
            finally
            {
                Environment.CurrentDirectory = Dir;
                Environment.SetEnvironmentVariable("STUB_MIC", null);
            }
            // Each word scoring 3.5 shows as 70 points (3.5 × 20), and every word is green.
            Assert.Equal("当前评测成绩为：70分", Get<Label>("label42").Text);
            Label[] words = Get<TableLayoutPanel>("tableLayoutPanel15").Controls.OfType<Label>().ToArray();
            Assert.Equal(new[] { "Hello", "Miss", "Li" }, words.Select(l => l.Text));
            Assert.All(words, l => Assert.Equal(System.Drawing.Color.Green, l.ForeColor));
            Click("label83");
            // label83 plays back the recording, whose file name ends in 1.wav, and Until waits for
            // the position to advance.
            Assert.EndsWith("1.wav", player.URL);
            Assert.True(Until(() => player.Ctlcontrols.currentPosition > 0, 2000));

            for (int i = 0; i < 10; i++) Click("label35");
            Assert.Equal("11/12", Get<Label>("label36").Text);
            // After label44_0 the card moves on by itself: it reaches 12/12, reports no more data
            // once, and the extra 3.5 seconds show it adds no further message and stays on the
            // last word.
            Click("label44_0");
            Assert.True(Until(() => Get<Label>("label36").Text == "12/12", 5000));
            Assert.True(Until(() => Boxes.Count == 2, 5000));
            Assert.Equal("没有数据了!", Boxes[1]);
            Pump(3500);
            Assert.Equal(2, Boxes.Count);
            Assert.Equal("two", Get<Label>("label74").Text);

            // the scoring service cannot be reached: a message, no score, and 录音 again
            Net.Down = "ai.speech-eval.example";
            Click("label82");
            Click("label82");
            Assert.Equal("加载错误，请稍后！", Boxes.Last());
            Assert.Equal("录音", Get<Label>("label82").Text);
            Assert.False(Get<Label>("label42").Visible);
            // label32 closes the card panel.
            Click("label32");
            Assert.False(Get<Panel>("panel9").Visible);
        }

        [Fact]
        public void ChallengeRecordsResult()
        {
            Words(1);
            Click("label73");
            // Three wrong of 12 leaves 9 right, 75.00%, a fail; the result held for book 205 lists
            // test ids 1 to 3 as wrong.
            Challenge(3);
            Assert.Equal(new[] { "闯关失败共做：12题，做对9题，正确比例：75.00%" }, Boxes);
            JObject held = JObject.Parse(Web("http://daxue.quabetix.cn/ecollege/getExamDetailNew.jsp?uid=928&lesson=205"));
            Assert.Equal(9, (int)held["totalRight"]);
            Assert.Equal(new[] { "1", "2", "3" }, held["dataWrong"].Select(e => (string)e["TestId"]));

            // begun from page 2 of the list, the unit opens again on page 1
            Click(Unit(1));
            Assert.Equal("1.hello", Texts("tableLayoutPanel14")[0]);
            Click("label29");
            // Cancel is queued for the leave prompt, so the quiz stays open and goes on to
            // question 2.
            Answers.Enqueue(DialogResult.Cancel);
            Click("label41");
            Assert.Equal("尚未闯关成功，即将退出？", Boxes[1]);
            Assert.True(Get<Panel>("panel10").Visible);
            Click(Get<Label>("labelExp1"));
            Click(Get<TableLayoutPanel>("tableLayoutPanel16").Controls.OfType<Label>().Last());
            Assert.Equal("2/12", Get<Label>("label40").Text);

            // left by the menu: the challenge of 1年级下 starts at question 1 and sends only its answers
            Click("button3");
            Click("pictureBox9");
            Click(Unit(1));
            // another option clicked after each answer changes nothing
            string[] given = Challenge(0, 206, true);
            // Both questions of book 206 right is a pass with two words learned, and dataRight
            // holds exactly the answers given, in order.
            Assert.Equal("恭喜您成功闯过1关，共学习单词2个", Boxes[2]);
            held = JObject.Parse(Web("http://daxue.quabetix.cn/ecollege/getExamDetailNew.jsp?uid=928&lesson=206"));
            Assert.Equal(new[] { "1", "2" }, held["dataRight"].Select(e => (string)e["TestId"]));
            Assert.Equal(given, held["dataRight"].Select(e => (string)e["userAnswer"]));
            Assert.Empty(held["dataWrong"]);

            // With no Cancel queued, the fourth message is the leave prompt and the quiz panel
            // closes.
            Click("label29");
            Click("label41");
            Assert.Equal(4, Boxes.Count);
            Assert.False(Get<Panel>("panel10").Visible);
        }

        [Fact]
        public void Sync()
        {
            Words(1, "xiaohong", "654321");
            Challenge(0);
            Assert.Equal(new[] { "恭喜您成功闯过1关，共学习单词12个" }, Boxes);
            // A local row for unit 2 and passNums=3 are added before syncing; the sync replaces
            // them with the server's record, leaving the 12 unit-1 rows and passNums 1.
            Db("INSERT INTO word_break VALUES (1, 0, 'x', 'W', 2, '2024-03-01', 205)");
            Db("UPDATE levelsNumber SET passNums=3 WHERE bookID=205");

            Click("pictureBox39");
            Assert.Equal("学习记录同步完成", Boxes.Last());
            Assert.Equal(12L, Db("SELECT COUNT(1) FROM word_break WHERE lesson=205 AND lessonId=1 AND score=1"));
            Assert.Equal(12L, Db("SELECT COUNT(1) FROM word_break"));
            Assert.Equal(1L, Db("SELECT passNums FROM levelsNumber WHERE bookID=205"));
            Assert.Equal(3, Get<TableLayoutPanel>("tableLayoutPanel13").Controls.Count);

            // 7年级上: 4 of 5 right is exactly 80%, which does not pass its unit 1
            Click("label94");
            Click(Unit(1));
            // One wrong of five gives 4 right, which leaves passNums for book 217 at 0 after
            // syncing.
            Challenge(1, 217);
            Click("pictureBox39");
            Assert.Equal(0L, Db("SELECT passNums FROM levelsNumber WHERE bookID=217"));
        }

        [Fact]
        public void NewWords()
        {
            // Fills the new-word book with the 12 words of book 205 unit 1, columns in newword
            // order.
            Db("INSERT INTO newword SELECT word, pron, def, '', Sentence, Sentence_cn FROM talk_show_words WHERE book_id=205 AND unit_id=1");
            Open();
            Click("button7");
            // label47 in the menu opens panel15, laid out like the unit list: ten words a page,
            // three labels each.
            Click("label47");
            Assert.True(Get<Panel>("panel15").Visible);
            Label[] rows = Get<TableLayoutPanel>("tableLayoutPanel5").Controls.OfType<Label>().ToArray();
            Assert.Equal(30, rows.Length);
            Assert.Equal(new[] { "1.hello", "[həˈləʊ]" }, rows.Take(2).Select(l => l.Text));
            Click(rows[2]);
            Assert.Equal("int. 你好", rows[2].Text);

            // label102 goes forward and label101 back; a click with no page left in that direction
            // hides the label.
            Click("label102");
            Assert.Equal(new[] { "11.one", "12.two" }, Texts("tableLayoutPanel5").Where(t => t.Contains('.')));
            Click("label102");
            Assert.False(Get<Label>("label102").Visible);
            Click("label101");
            Click("label101");
            Assert.False(Get<Label>("label101").Visible);

            // Clicking a word asks to confirm deletion; Cancel keeps all 12, and the second click,
            // with no queued answer, deletes hello and the list renumbers from face.
            Answers.Enqueue(DialogResult.Cancel);
            Click(Get<TableLayoutPanel>("tableLayoutPanel5").Controls.OfType<Label>().First());
            Assert.Equal(12L, Db("SELECT COUNT(1) FROM newword"));
            Click(Get<TableLayoutPanel>("tableLayoutPanel5").Controls.OfType<Label>().First());
            Assert.Equal(new[] { "是否确认要删除？", "是否确认要删除？" }, Boxes);
            Assert.Equal(0L, Db("SELECT COUNT(1) FROM newword WHERE word='hello'"));
            Assert.Equal("1.face", Texts("tableLayoutPanel5")[0]);
            // label99 closes the new-word panel.
            Click("label99");
            Assert.False(Get<Panel>("panel15").Visible);
        }
    }
}
