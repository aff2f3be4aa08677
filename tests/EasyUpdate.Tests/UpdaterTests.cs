/*
 * Drives the updater end to end against two local HTTP servers that the static constructor starts
 * on the same temp folder. One runs the program through its entry point and reads the first window
 * it opens. The others show the form directly and pump its messages. Parallel runs are disabled
 * because Run changes the process's current directory and the tests share ports and marker files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UniversalUpdater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyUpdate.Tests
{
    public class UpdaterTests
    {
        const string Site = "http://127.0.0.1:8766/";
        const string CancelSite = "http://127.0.0.1:8767/";
        /// <summary>
        /// A new folder is made per test run, so files from earlier runs are never served.
        /// </summary>
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        /// <summary>
        /// A local exe path used as the web page, so opening the link runs SampleUpdate, which
        /// writes WebPage + ".started".
        /// </summary>
        static readonly string WebPage = Path.Combine(Folder, "SampleUpdate.exe");
        /// <summary>
        /// SampleUpdate marks its own path, so this marker only appears if the downloaded copy is
        /// run from the temp directory.
        /// </summary>
        static readonly string Started = Path.GetTempPath() + "SampleUpdate.exe.started";

        static UpdaterTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleUpdate.exe"), WebPage);
            // Lines in order: current version 2.0, web page, download link, the same values that
            // update.xml gives as elements.
            File.WriteAllText(Path.Combine(Folder, "update.txt"), "2.0\n" + WebPage + "\n" + Site + "SampleUpdate.exe");
            // large, so that its download still runs when Cancel comes; served apart, so that it holds up no other test
            File.WriteAllBytes(Path.Combine(Folder, "Cancel.exe"), File.ReadAllBytes(WebPage).Concat(new byte[20000000]).ToArray());
            // Points at the second port, so the slow 20 MB download holds up only that listener.
            File.WriteAllText(Path.Combine(Folder, "cancel.txt"), "2.0\n" + WebPage + "\n" + CancelSite + "Cancel.exe");
            File.WriteAllText(Path.Combine(Folder, "update.xml"), "<U><ProductName>Sample</ProductName><CurrentVersion>2.0</CurrentVersion>"
                + "<AppWebPage>" + WebPage + "</AppWebPage><DownloadLink>" + Site + "SampleUpdate.exe</DownloadLink></U>");
            UpdateServer.Program.Start(8766, Folder);
            UpdateServer.Program.Start(8767, Folder);
        }

        // Runs the program as a user starts it, in a new folder holding the settings file if one is given.
        // The first window it opens is read and closed once the program waits; returns its text.
        static string Run(string settingsFile, string settings, params string[] args)
        {
            // Each run gets an empty directory, so a uu.ini or uu.xml left by an earlier run is
            // not found.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString())).FullName;
            if (settingsFile != null)
            {
                File.WriteAllText(settingsFile, settings);
            }
            string text = null;
            EventHandler idle = (s, e) =>
            {
                // Idle fires once the program's message loop waits; the last undisposed open form
                // is the window just shown.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(o => !o.IsDisposed);
                // Once text is set, later Idle events leave windows alone, so only the first
                // window is read.
                if (f == null || text != null) return;
                UpdaterForm form = f as UpdaterForm;
                text = form != null ? form.infoLabel.Text + "|" + form.updateButton.Enabled
                    : (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
            };
            Application.Idle += idle;
            // Blocks until the program's Main returns, so text stays null when no window ever
            // opened.
            typeof(UpdaterForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
            Application.Idle -= idle;
            return text;
        }

        static UpdaterForm Show(string url)
        {
            // Installed 1.0 against 2.0 on the server; shortcut and xml are false, so settings
            // come as plain text and errors show.
            UpdaterForm form = new UpdaterForm(new Version("1.0"), url, false, false);
            form.Show();
            return form;
        }

        static void Pump(int seconds, Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                // Keeps the form's events running on this thread while the test waits, ending
                // early once done returns true.
                Application.DoEvents();
            }
        }

        [Fact]
        public void StartsWithArguments()
        {
            Assert.Equal("Sample\nInstalled version: 1.0\nCurrent version: 2.0|True", Run(null, null, "1.0", Site + "update.xml", "s", "xml"));
        }

        [Fact]
        public void StartsWithUuIni()
        {
            Assert.Equal("Sample\nInstalled version: 1.0\nCurrent version: 2.0|True", Run("uu.ini", "1.0\n" + Site + "update.xml\nXML"));
        }

        [Fact]
        public void StartsWithUuXmlAndSaysUpToDate()
        {
            Assert.Equal("Installed version 2.0 is up to date.|False", Run("uu.xml", "<S><InstalledVersion>2.0</InstalledVersion>"
                + "<AppUpdateUrl>" + Site + "update.xml</AppUpdateUrl><IsXML>true</IsXML></S>"));
        }

        [Fact]
        public void EndsWithNeitherSettingsFile()
        {
            Assert.Equal("Params neither uu.ini/xml file NOT found!", Run(null, null));
        }

        [Fact]
        public void ShowsServerErrorsAndEnds()
        {
            Assert.Equal("Cannot contact update server.", Run(null, null, "1.0", "http://127.0.0.1:1/update.txt"));
            // Reading update.txt as XML fails, giving the same message as the unreachable port 1.
            Assert.Equal("Cannot contact update server.", Run(null, null, "1.0", Site + "update.txt", "xml"));
        }

        [Fact]
        public void ShortcutEndsSilentlyWithNothingToUpdate()
        {
            // Installed 2.0 is not newer, and shortcut mode then ends with no window, so Run
            // returns null.
            Assert.Null(Run(null, null, "2.0", Site + "update.txt", "s"));
            Assert.Null(Run(null, null, "1.0", "http://127.0.0.1:1/update.txt", "s"));
        }

        [Fact]
        public void UpdateDownloadsAndStartsTheFile()
        {
            File.Delete(Started);
            UpdaterForm form = Show(Site + "update.txt");
            form.updateButton.PerformClick();
            Pump(20, () => form.IsDisposed && File.Exists(Started));
            Assert.True(form.IsDisposed && File.Exists(Started));
            Assert.Equal(100, form.DownloadProgress.Value);
            Assert.Equal("100%", form.Text);
        }

        [Fact]
        public void CancelStopsTheDownloadAndCloses()
        {
            string started = Path.GetTempPath() + "Cancel.exe.started";
            File.Delete(started);
            UpdaterForm form = Show(CancelSite + "cancel.txt");
            form.updateButton.PerformClick();
            // Cancel comes while the large file is still downloading; the three seconds of pumping
            // let any late completion run, and none may start the file.
            form.cancelButton.PerformClick();
            Pump(3, () => false);
            Assert.True(form.IsDisposed);
            Assert.False(File.Exists(started));
        }

        [Fact]
        public void WebPageLinkOpensTheWebPage()
        {
            UpdaterForm form = Show(Site + "update.txt");
            // OnLinkClicked is non-public, so it is invoked through reflection to raise
            // LinkClicked as a real click would.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form.webPageLink, new object[] { new LinkLabelLinkClickedEventArgs(form.webPageLink.Links[0]) });
            Pump(20, () => File.Exists(WebPage + ".started"));
            form.Close();
            Assert.True(File.Exists(WebPage + ".started"));
        }
    }
}
