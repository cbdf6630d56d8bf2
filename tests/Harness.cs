/*
 * Each test gets the application's main form over a reset state. The constructor clears the static
 * login fields and Net's state, copies the database template over newconcept.db, empties the audio
 * and save folders, and starts Watch, which records and closes message boxes and fills in
 * registered dialogs. Tests then call Open, raise clicks by reflection, read private fields with
 * Get, pump messages with Pump and Until, and query SQLite and HTTP through Db and Web. All of
 * this is shared process state, so the assembly attribute runs tests one at a time. Dispose stops
 * Watch and disposes every open form.
 */
using NewConcept;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewConcept.Tests
{
    /// <summary>
    /// Drives the real main form: a fresh database from the template that the Makefile builds,
    /// clicks raised through OnClick, message boxes and dialogs answered from a timer that runs
    /// inside their modal loops.
    /// </summary>
    public class Harness : IDisposable
    {
        /// <summary>
        /// The database, the audio and save folders and mic.wav all live beside the executable.
        /// </summary>
        public static readonly string Dir = Application.StartupPath;
        public newconcept Form;
        /// <summary>
        /// Text of each message box, in the order Watch saw them; tests compare the whole list or
        /// its last entry.
        /// </summary>
        public readonly List<string> Boxes = new List<string>();
        /// <summary>
        /// Results for the next message boxes, one per box; when none is queued, a box is closed
        /// with OK.
        /// </summary>
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>
        /// One-shot answers keyed by form type, each run on the first visible form of that type.
        /// </summary>
        public readonly Dictionary<Type, Action<Form>> Dialogs = new Dictionary<Type, Action<Form>>();
        /// <summary>
        /// The timer waits 100 ms between looks. Watch runs on the form's thread, so it reads and
        /// closes forms directly.
        /// </summary>
        readonly Timer watcher = new Timer { Interval = 100 };

        public Harness()
        {
            // The login form's fields are static and would otherwise carry one test's account into
            // the next.
            login.status = "";
            login.uid = "";
            login.username = "";
            login.vipstatus = "0";
            Net.Seen.Clear();
            Net.Down = null;
            // Overwrites any database left by the previous test.
            File.Copy(Path.Combine(Dir, "newconcept.template.db"), Path.Combine(Dir, "newconcept.db"), true);
            foreach (string d in new[] { "audio", "save" })
            {
                string p = Path.Combine(Dir, d);
                if (Directory.Exists(p)) Directory.Delete(p, true);
                Directory.CreateDirectory(p);
            }
            watcher.Tick += Watch;
            watcher.Start();
        }

        void Watch(object sender, EventArgs e)
        {
            // Copied to a list so that forms closing during the loop cannot disturb the
            // enumeration.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible) continue;
                // Any form type with a private msgbox_text field is handled as a message box. Its
                // text is recorded, and setting DialogResult ends its modal loop.
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Boxes.Add((string)text.GetValue(f));
                    f.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
                }
                else if (Dialogs.ContainsKey(f.GetType()))
                {
                    Action<Form> answer = Dialogs[f.GetType()];
                    // Removed before running, so the answer runs once even if the form is still
                    // visible at the next tick. BeginInvoke runs it after this tick returns.
                    Dialogs.Remove(f.GetType());
                    f.BeginInvoke(answer, f);
                }
            }
        }

        public newconcept Open()
        {
            Form = new newconcept();
            Form.Show();
            // 300 ms of pumping lets the form's load work and first timers run before the test
            // clicks.
            Pump(300);
            return Form;
        }

        public static void Pump(int ms)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until)
            {
                // DoEvents runs pending messages and timer ticks on the test thread, which is also
                // the form's thread.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>Pumps until the condition holds, at most ms.</summary>
        public static bool Until(Func<bool> condition, int ms = 10000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            // The condition is checked before any pumping, so one that already holds returns true
            // at once. With ms 5000, false comes only after five seconds of pumping.
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        public static T Get<T>(object owner, string name)
        {
            // Looks up the field by name on the owner's runtime type, public or private, instance
            // or static. If no field has that name, GetField returns null and GetValue throws.
            // Private fields declared in a base class are not found this way.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        public T Get<T>(string name)
        {
            return Get<T>(Form, name);
        }

        public static void Click(Control c)
        {
            // OnClick is protected, so it is invoked by reflection. This raises the Click handlers
            // directly, whether or not the control is visible. If a handler shows a modal box,
            // Invoke returns only after Watch answers it.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public void Click(string name)
        {
            Click(Get<Control>(name));
        }

        /// <summary>Answers the next login dialog with this account.</summary>
        public void LogIn(string user, string password)
        {
            // Registered before button9 opens the login form, so that Watch fills in the two boxes
            // and presses button1 on it.
            Dialogs[typeof(login)] = f =>
            {
                Get<TextBox>(f, "textBox1").Text = user;
                Get<TextBox>(f, "textBox2").Text = password;
                Click(Get<Control>(f, "button1"));
            };
            Click("button9");
        }

        /// <summary>A request to the stand-in services (through http_proxy).</summary>
        public static string Web(string url)
        {
            // UTF-8 so that Chinese text in the responses decodes correctly; an HTTP error status
            // throws WebException.
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }

        /// <summary>Writes a WAV (8000 Hz mono 16-bit) of a 300 Hz tone, and makes it what the stand-in microphone hears (amplitude 0: silence).</summary>
        public static string Mic(int amplitude, double seconds = 2)
        {
            string file = Path.Combine(Dir, "mic.wav");
            // The default 2 seconds gives n = 16000 samples, a data chunk of 32000 bytes and a
            // RIFF size of 36 + 32000 = 32036.
            int n = (int)(8000 * seconds);
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + 2 * n); w.Write("WAVEfmt ".ToCharArray());
                // Format tag 1 and one channel, then a byte rate of 16000 (8000 samples × 2 bytes)
                // and a block align of 2.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000);
                w.Write((short)2); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(2 * n);
                // Each sample is amplitude × sin of the 300 Hz phase, so 3000 peaks far below the
                // 16-bit limit of 32767.
                for (int i = 0; i < n; i++) w.Write((short)(amplitude * Math.Sin(2 * Math.PI * 300 * i / 8000)));
            }
            // Silence clears the variable instead of naming the file, but the file is still
            // written and returned; MyDubbing copies such silent files.
            Environment.SetEnvironmentVariable("STUB_MIC", amplitude == 0 ? null : file);
            return file;
        }

        /// <summary>A dub published as label24_Click sends it (POST to UnicomApi2).</summary>
        public static void Publish(string uid, string user, string voaid, int score)
        {
            string body = "{\"appName\":\"voa\",\"flag\":1,\"format\":\"json\",\"sound\":\"/205/" + voaid + ".mp3\",\"platform\":\"android\",\"voaid\":\"" + voaid
                + "\",\"paraId\":0,\"idIndex\":0,\"score\":" + score + ",\"topic\":\"voa\",\"username\":\"" + user + "\",\"shuoshuotype\":3,"
                + "\"wavList\":[{\"duration\":2.4,\"index\":1,\"beginTime\":0.5,\"endTime\":3.2,\"URL\":\"speech/" + uid + "/r1.wav\"}]}";
            // Posts through the application's own HttpPostJson and requires OK in the reply.
            Assert.Contains("OK", newconcept.HttpPostJson("http://voa.langlab.example/voa/UnicomApi2?protocol=60002&content=3&userid=" + uid, body));
        }

        public static object Db(string sql)
        {
            // Returns the first column of the first row, or null when there are no rows, as with
            // UPDATE and INSERT. SQLite counts come back as long.
            return sqlitehelper.GetDataTable(sqlitehelper.connStr, System.Data.CommandType.Text, sql).Rows.Cast<System.Data.DataRow>().Select(r => r[0]).FirstOrDefault();
        }

        /// <summary>Requests to the avatar, update, scoring and recordings hosts pass through here: each is noted, and those to the host named Down fail.</summary>
        public class Net : IWebRequestCreate
        {
            public static readonly List<string> Seen = new List<string>();
            public static string Down;

            /// <summary>
            /// The static constructor runs when Net is first touched, which the Harness constructor
            /// does through Seen.Clear, so the prefixes are registered before the first form is
            /// made.
            /// </summary>
            static Net()
            {
                foreach (string prefix in new[] { "http://avatar.example/", "http://speech.example/", "https://speech.example/", "https://ai.speech-eval.example/", "http://ai.learning.example/" })
                {
                    // WebRequest.Create picks the longest registered prefix, so requests to these
                    // hosts come to Create.
                    WebRequest.RegisterPrefix(prefix, new Net());
                }
            }

            public WebRequest Create(Uri uri)
            {
                // Locked because requests may be created off the UI thread.
                lock (Seen) Seen.Add(uri.AbsoluteUri);
                if (uri.Host == Down) throw new WebException("unreachable");
                // CreateDefault ignores registered prefixes, so this does not loop back into
                // Create.
                return WebRequest.CreateDefault(uri);
            }
        }

        public void Dispose()
        {
            // Stopped first, so Watch does not answer forms while they are being disposed.
            watcher.Stop();
            if (Form != null && !Form.IsDisposed)
            {
                Form.Dispose();
            }
            // Disposes forms the test left open, such as a chat room.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                f.Dispose();
            }
        }
    }
}
