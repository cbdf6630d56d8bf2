/*
 * Drives the main newconcept form through the shared harness and checks the start screen: the
 * first page of lessons, a saved login restored on the next Open, logging in and out, the
 * member-info dialog, switching books, lesson paging and the borderless window's drag, minimise,
 * close and shortcut handling. Each test calls Open first, then clicks controls looked up by their
 * designer names and compares the result with the database through Db and with the messages
 * recorded in Boxes. Login state lives in the userLogin table and in login.status, so a test that
 * logs in and disposes the form changes what the next Open shows.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace NewConcept.Tests
{
    /// <summary>Start, login, member info, books, paging, window.</summary>
    public class StartTests : Harness
    {
        /// <summary>
        /// Reads the captions of the lesson list's labels in control order; OfType&lt;Label&gt;
        /// skips the PictureBoxes in the same table, so index 0 is the first lesson's caption.
        /// </summary>
        string[] Lessons()
        {
            return Get<TableLayoutPanel>("tableLayoutPanel1").Controls.OfType<Label>().Select(l => l.Text).ToArray();
        }

        [Fact]
        public void StartListsFirstLessonsAndLogsInAgain()
        {
            Open();
            TableLayoutPanel list = Get<TableLayoutPanel>("tableLayoutPanel1");
            // Page one holds five lessons; with three pages and two lessons on the last, the
            // default book has 5 + 5 + 2 = 12.
            Assert.Equal(5, Lessons().Length);
            Assert.All(list.Controls.OfType<PictureBox>(), p => Assert.NotNull(p.Image));
            Assert.Contains((string)Db("SELECT title FROM voa WHERE voaId=205001"), Lessons()[0]);
            Assert.Equal("1/3", Get<Label>("label4").Text);
            Assert.Equal("登录", Get<Button>("button9").Text);
            // The update check runs apart from the UI, so the test polls for up to five seconds
            // until its request shows in Net.Seen, and takes the lock because that list is written
            // from another thread.
            Assert.True(Until(() => { lock (Net.Seen) return Net.Seen.Contains("https://speech.example/data/newconcept/PrimaryEnglish.xml"); }, 5000));
            Pump(1000);
            Assert.Empty(Boxes); // the update check finds no newer version and says nothing
            // Disposing the form makes the next Open build a new one, which reads the saved login
            // from userLogin.
            Form.Dispose();

            // A stored name and password in userLogin make Open log in without the dialog.
            Db("INSERT INTO userLogin VALUES ('xiaoming', '123456')");
            Open();
            Assert.Equal("xiaoming", Get<Label>("label20").Text);
            Assert.True(Get<Label>("label20").Visible);
            Assert.Equal("退出登录", Get<Button>("button9").Text);
            Assert.Equal("success", login.status);
            Assert.Equal("http://avatar.example/uc_server/avatar/928.jpg", Get<PictureBox>("pictureBox2").ImageLocation);
            // The downloaded avatar is 64 pixels wide, unlike the 80-pixel default shown after
            // logout, so this proves the image came from the avatar URL.
            Assert.Equal(64, Get<PictureBox>("pictureBox2").Image.Width);
            Form.Dispose();

            // an unreachable avatar does not stop the login
            Net.Down = "avatar.example";
            Open();
            Assert.Equal("xiaoming", Get<Label>("label20").Text);
            Assert.Equal("退出登录", Get<Button>("button9").Text);
        }

        [Fact]
        public void LoginAndLogout()
        {
            Open();
            // Dialogs maps a dialog type to the handler run when it opens; this one enters a wrong
            // password and clicks both buttons, which should leave exactly one message, the login
            // caption unchanged and no row in userLogin.
            Dialogs[typeof(login)] = f =>
            {
                Get<TextBox>(f, "textBox1").Text = "xiaoming";
                Get<TextBox>(f, "textBox2").Text = "wrong";
                Click(Get<Control>(f, "button1"));
                Click(Get<Control>(f, "button2"));
            };
            Click("button9");
            Assert.Single(Boxes);
            Assert.Equal("登录", Get<Button>("button9").Text);
            Assert.Null(Db("SELECT loginName FROM userLogin"));

            // Turns the VIP flag on for this account only for the login and off again in finally,
            // so later tests start as a normal user even if LogIn throws.
            Web("http://api.quabetix.cn/stub/vip?uid=928&vip=1");
            try
            {
                LogIn("xiaoming", "123456");
            }
            finally
            {
                Web("http://api.quabetix.cn/stub/vip?uid=928&vip=0");
            }
            Assert.Equal("退出登录", Get<Button>("button9").Text);
            Assert.Equal("xiaoming", Get<Label>("label20").Text);
            Assert.Equal("xiaoming", Db("SELECT loginName FROM userLogin"));

            // Logging out clears userLogin, sets login.status to failed and puts back the 80-pixel
            // default avatar.
            Click("button9");
            Assert.Equal("登录", Get<Button>("button9").Text);
            Assert.Equal("failed", login.status);
            Assert.Null(Db("SELECT loginName FROM userLogin"));
            Assert.Equal(80, Get<PictureBox>("pictureBox2").Image.Width);

            // the member is gone with the login: row 4 asks for VIP again
            Answers.Enqueue(DialogResult.Cancel);
            // ElementAt(3) is the fourth lesson label, counted from zero.
            Click(Get<TableLayoutPanel>("tableLayoutPanel1").Controls.OfType<Label>().ElementAt(3));
            Assert.Equal("体验结束，请充值VIP", Boxes.Last());

            Net.Down = "avatar.example";
            LogIn("xiaohong", "654321");
            Assert.Equal("xiaohong", Get<Label>("label20").Text);
            Assert.Equal("退出登录", Get<Button>("button9").Text);
        }

        [Fact]
        public void MemberInfo()
        {
            Open();
            // Without a login, label46 only shows the please-log-in message and opens no dialog.
            Click("label46");
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);

            LogIn("xiaoming", "123456");
            string shown = null;
            System.Drawing.Image avatar = null;
            // The handler copies the labels' texts and the avatar before closing the dialog, and
            // the asserts below run on those copies.
            Dialogs[typeof(vipinfo)] = f =>
            {
                shown = string.Join("|", f.Controls.OfType<Label>().Select(l => l.Text));
                avatar = Get<PictureBox>(f, "pictureBox1").Image;
                f.Close();
            };
            Click("label46");
            Assert.Contains("xiaoming", shown);
            // With the VIP flag off, the account is shown as a normal user.
            Assert.Contains("普通用户", shown);
            Assert.Equal(64, avatar.Width);
        }

        [Fact]
        public void ChooseBook()
        {
            Open();
            // button7 opens the book menu panel11, and the tab labels switch between its grade
            // panels, each click showing its own panel as checked below.
            Click("button7");
            Assert.True(Get<Panel>("panel11").Visible);
            Click("label90");
            Assert.True(Get<Panel>("panel22").Visible);
            Assert.False(Get<Panel>("panel21").Visible);
            Click("label70");
            Assert.True(Get<Panel>("panel23").Visible);
            Click("label96");
            Assert.True(Get<Panel>("panel21").Visible);

            // Picking a book closes the menu panel8, renames the header and reloads the list from
            // that book, here 206.
            Click("pictureBox9");
            Assert.False(Get<Panel>("panel8").Visible);
            Assert.Equal("1年级下（新起点）", Get<Label>("label91").Text);
            Assert.Contains((string)Db("SELECT title FROM voa WHERE voaId=206001"), Lessons()[0]);

            // label94 steps to the next book: from 206 to 217 here, and two more steps reach a
            // book whose list has a single lesson.
            Click("label94");
            Assert.Equal("7年级上（人教版）", Get<Label>("label91").Text);
            Assert.Contains((string)Db("SELECT title FROM voa WHERE voaId=217001"), Lessons()[0]);
            Click("label94");
            Click("label94");
            Assert.Equal("8年级上（人教版）", Get<Label>("label91").Text);
            Assert.Equal(new[] { "第1课 假期\r\n\r\nLesson 1 Holidays" }, Lessons());

            // button2 needs a login; once logged in it opens the menu panel11.
            Click("button2");
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);
            LogIn("xiaoming", "123456");
            Click("button2");
            Assert.True(Get<Panel>("panel11").Visible);
        }

        [Fact]
        public void PageLessons()
        {
            Open();
            // label3 goes back and label6 forward; at either end a message is shown and the page
            // number stays as it was.
            Click("label3");
            Assert.Equal(new[] { "已经是第一页了" }, Boxes);
            Click("label6");
            Assert.Equal("2/3", Get<Label>("label4").Text);
            // Page 2 begins at lesson 205006, five after 205001.
            Assert.Contains((string)Db("SELECT title FROM voa WHERE voaId=205006"), Lessons()[0]);
            Click("label6");
            Assert.Equal("3/3", Get<Label>("label4").Text);
            Assert.Equal(2, Lessons().Length);
            Click("label6");
            Assert.Equal("已经是最后一页了", Boxes.Last());
            // Going back from the refused step at 3/3 lands on 2/3, so the refused click did not
            // change the page index.
            Click("label3");
            Assert.Equal("2/3", Get<Label>("label4").Text);
        }

        [Fact]
        public void WindowDragMinimiseCloseAndKeys()
        {
            Open();
            System.Drawing.Point at = Form.Location;
            // The protected mouse handlers of panel12 are called by reflection: down at (10,10),
            // then move and up at (40,40), so the form must move 30 pixels on each axis.
            foreach (string step in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
            {
                int moved = step == "OnMouseDown" ? 0 : 30;
                typeof(Control).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Get<Panel>("panel12"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10 + moved, 10 + moved, 0) });
            }
            Assert.Equal(new System.Drawing.Point(at.X + 30, at.Y + 30), Form.Location);
            // ProcessCmdKey is called directly with Shift+F1; true means the form took the key,
            // and without a login it only shows the please-log-in message.
            MethodInfo keys = typeof(newconcept).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            Message msg = new Message();
            Assert.True((bool)keys.Invoke(Form, new object[] { msg, Keys.Shift | Keys.F1 }));
            Assert.Equal(new[] { "还没登录，请先登录" }, Boxes);
            // Minimising and closing are polled with Until for up to three seconds, as the window
            // changes only after the click has been handled.
            Click("label92");
            Assert.True(Until(() => Form.WindowState == FormWindowState.Minimized, 3000));
            Click("label1");
            Assert.True(Until(() => Form.IsDisposed, 3000));

            Open();
            // button1 is a second way to close the form, so a fresh form is opened to check it.
            Click("button1");
            Assert.True(Until(() => Form.IsDisposed, 3000));
        }
    }
}
