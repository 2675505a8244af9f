/*
 * End-to-end tests for the main window and for the URL history. The window test runs frmMain with
 * its own message loop on an STA thread, types a URL and clicks Start from the Shown event, then
 * checks the title, the saved history and the downloaded jar after the form closes. The history
 * test round-trips HistoryComboBox through a file with a limit of 3.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WebToolStarter.Tests
{
    /// <summary>
    /// メイン画面とURL入力履歴のテスト
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void StartLaunchesSavesHistoryAndCloses()
        {
            using (TestServer server = new TestServer())
            {
                string url = server.url + "launch.jnlp";
                string known = "http://127.0.0.1:1/known.jnlp";
                // Seeds one older URL, which should end up after the new one.
                File.WriteAllLines(Properties.Resources.FILE_HISTORY_URL_FILE, new[] { known });
                Directory.CreateDirectory("Download");
                // The final assertion expects this old jar to be gone, leaving only a jar whose
                // name starts with "tool".
                File.WriteAllText(Path.Combine("Download", "old.jar"), "");
                string title = null;
                Thread thread = new Thread(() =>
                {
                    frmMain form = new frmMain();
                    // Shown fires after Load, so the history and the jar folder are ready before
                    // the click.
                    form.Shown += (sender, e) =>
                    {
                        title = form.Text;
                        form.Controls["cmbURL"].Text = url;
                        ((Button)form.Controls["btnStart"]).PerformClick();
                    };
                    Application.Run(form);
                });
                thread.IsBackground = true;
                // Windows Forms needs an STA thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                // Application.Run ends only when the form closes, which frmMain does from the
                // success callback.
                Assert.True(thread.Join(30000));
                Assert.Equal("WebToolStarter " + Properties.Resources.STR_VERSION, title);
                Assert.Equal(new[] { url, known }, File.ReadAllLines(Properties.Resources.FILE_HISTORY_URL_FILE));
                Assert.Equal(new[] { "tool" }, Directory.GetFiles("Download", "*.jar").Select(f => Path.GetFileName(f).Split('_')[0]));
            }
        }

        [Fact]
        public void HistoryKeepsNewestFirstWithinLimit()
        {
            string file = Path.GetTempFileName();
            // The leading blank line is skipped on load, so a 3-item limit yields a, b, c.
            File.WriteAllLines(file, new[] { "", "a", "b", "c", "d" });
            HistoryComboBox box = new HistoryComboBox();
            box.LoadHistory(file, 3);
            box.Text = "new";
            box.AddHistory();
            box.Text = "b";
            box.AddHistory();
            box.SaveHistory();

            HistoryComboBox loaded = new HistoryComboBox();
            loaded.LoadHistory(file, 3);

            // Re-adding b moves it to the front instead of duplicating it, and only three entries
            // survive: b, new, a.
            Assert.Equal(new[] { "b", "new", "a" }, loaded.Items.Cast<string>());
            File.Delete(file);
        }
    }
}
