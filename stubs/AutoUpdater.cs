// Stand-in for the AutoUpdater.NET package (AutoUpdaterDotNET.AutoUpdater), which is not served
// here. A plain stand-in, not the real thing: it reads the appcast's <version> and <url>, and
// when that version is newer than the program's it asks (Yes/No) whether to download it.
// Any failure (no network, bad XML, no browser) is silent.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast, Assembly assembly)
        {
            try
            {
                Version installed = (assembly ?? Assembly.GetEntryAssembly()).GetName().Version;
                // The question is asked on the caller's (UI) thread once it pumps messages.
                SynchronizationContext uiContext = SynchronizationContext.Current;
                Thread thread = new Thread(() => Check(appCast, installed, uiContext));
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception)
            {
            }
        }

        private static void Check(string appCast, Version installed, SynchronizationContext uiContext)
        {
            try
            {
                WebRequest request = WebRequest.Create(appCast);
                request.Timeout = 15000;
                XmlDocument document = new XmlDocument();
                using (WebResponse response = request.GetResponse())
                {
                    document.Load(response.GetResponseStream());
                }
                XmlNode item = document.SelectSingleNode("//item");
                Version latest = new Version(item.SelectSingleNode("version").InnerText.Trim());
                string url = item.SelectSingleNode("url").InnerText.Trim();
                if (latest <= installed)
                {
                    return;
                }
                SendOrPostCallback ask = state => Ask(latest, installed, url);
                if (uiContext != null)
                {
                    uiContext.Post(ask, null);
                }
                else
                {
                    ask(null);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void Ask(Version latest, Version installed, string url)
        {
            try
            {
                string text = "发现新版本 " + latest + "（当前版本 " + installed + "），是否现在下载？";
                if (MessageBox.Show(text, "软件更新", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Process.Start(url);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
