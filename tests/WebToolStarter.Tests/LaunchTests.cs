/*
 * xUnit tests that call JavaAppStarter.JavaStart directly against a local TestServer and record
 * every callback into fields for the assertions. Each test gets its own instance, so the fields
 * start empty and Dispose closes that test's server. The tests cover a full successful launch, the
 * choice of error message, the configured timeout, aborting mid-download, and how JnlpParser
 * builds the java command-line arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

// 作業フォルダ（config.txt、Download、historyurl.txt）を共有するため順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebToolStarter.Tests
{
    /// <summary>
    /// JNLPのダウンロードからJava起動までのテスト
    /// </summary>
    public class LaunchTests : IDisposable
    {
        private readonly TestServer server = new TestServer();
        private readonly List<int> steps = new List<int>();
        private readonly List<string> texts = new List<string>();
        private string error;
        private bool success;
        private bool aborted;

        /// <summary>
        /// Every progress step is recorded, but texts only when they are not null, the same rule
        /// frmMain.ShowProgress uses.
        /// </summary>
        private JavaAppStarter CreateStarter()
        {
            JavaAppStarter starter = new JavaAppStarter();
            starter.cbProgress += (step, text) =>
            {
                this.steps.Add(step);
                if (text != null)
                {
                    this.texts.Add(text);
                }
            };
            starter.cbError += message => this.error = message;
            starter.cbSuccess += () => this.success = true;
            starter.cbAbort += () => this.aborted = true;
            return starter;
        }

        public void Dispose()
        {
            this.server.Dispose();
        }

        [Fact]
        public void LaunchSavesJarAndStartsJava()
        {
            string localpath = new JarFolderManager().Setup();

            // JavaStart runs on the test thread and returns after its callbacks have fired, so the
            // fields can be asserted right away.
            CreateStarter().JavaStart(this.server.url + "launch.jnlp", localpath);

            Assert.Null(this.error);
            Assert.True(this.success);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, this.steps);
            Assert.Equal(new[] { TestServer.JNLP, "Connecting Address : 127.0.0.1" }, this.texts);
            // Exactly one jar named tool_*.jar must exist, with bytes equal to what the server
            // sent.
            string jar = Assert.Single(Directory.GetFiles(localpath, "tool_*.jar"));
            Assert.Equal(TestServer.JAR, File.ReadAllBytes(jar));
        }

        /// <summary>
        /// {0} is replaced by the server URL. Port 1 on loopback is expected to refuse connections,
        /// the .invalid name never resolves, an empty URL fails format checks, and notxml.jnlp is a
        /// 200 response whose body is not XML.
        /// </summary>
        [Theory]
        [InlineData("{0}missing.jnlp", "ERR_CONNECT_NOTFOUND")]
        [InlineData("{0}forbidden.jnlp", "ERR_CONNECT_ACCESSLIMIT")]
        [InlineData("http://127.0.0.1:1/launch.jnlp", "ERR_CONNECT_CANTCONNECT")]
        [InlineData("http://unknown.invalid/launch.jnlp", "ERR_DNS")]
        [InlineData("", "ERR_URL_FORMAT")]
        [InlineData("{0}notxml.jnlp", "ERR_PRODUCTS_NOT_SUPPORTED")]
        public void ErrorShowsChosenMessage(string url, string message)
        {
            CreateStarter().JavaStart(string.Format(url, this.server.url), "Download");

            // Compares against the resource text looked up by key, not against the key itself.
            Assert.Equal(Properties.Resources.ResourceManager.GetString(message), this.error);
            Assert.False(this.success);
        }

        [Fact]
        public void ConfigTimeoutEndsUnansweredDownload()
        {
            // Requires GetConnectTimeout to give an empty string before config.txt is written.
            Assert.Equal(string.Empty, AppConfig.GetConnectTimeout("config.txt"));
            File.WriteAllText("config.txt", "<config><timeout>1</timeout></config>");
            JavaAppStarter starter;
            try
            {
                starter = CreateStarter();
            }
            finally
            {
                // The file is deleted right after CreateStarter, so the one-second timeout must be
                // read when the starter is constructed. The finally block keeps the file from
                // leaking into later tests.
                File.Delete("config.txt");
            }

            // The server never answers /hang, so only the timeout can end this call.
            starter.JavaStart(this.server.url + "hang", "Download");

            Assert.Equal(Properties.Resources.ERR_TIMEOUT, this.error);
        }

        [Fact]
        public void AbortDuringDownloadEndsWithAbort()
        {
            JavaAppStarter starter = CreateStarter();
            // Runs on its own thread because JavaStart blocks on the unanswered /hang request.
            Thread thread = new Thread(() => starter.JavaStart(this.server.url + "hang", "Download"));
            thread.Start();
            // Waits until the server has the request, so the abort happens during the download and
            // not before it.
            Assert.True(this.server.hangReceived.WaitOne(10000));

            starter.JavaStartAbort();

            // Join returning shows that JavaStart ended because of the abort, which must report an
            // abort and not an error.
            Assert.True(thread.Join(10000));
            Assert.True(this.aborted);
            Assert.Null(this.error);
        }

        [Fact]
        public void CreateParameterReplacesAddressAndEscapesValues()
        {
            string jnlp = "<jnlp><resources>" +
                "<property name=\"jnlp.IP ADDRESS\" value=\"0.0.0.0\"/>" +
                "<property name=\"jnlp.text\" value='say \"hi\" C:\\'/></resources>" +
                "<application-desc main-class=\"Main\"><argument>a b</argument></application-desc></jnlp>";

            Assert.Equal(
                " -D\"jnlp.IP ADDRESS\"=\"127.0.0.1\" -D\"jnlp.text\"=\"say \\\"hi\\\" C:\\\\\"" +
                " -cp \"Download\\tool.jar\" \"Main\" \"a b\"",
                JnlpParser.CreateParameter(jnlp, "Download\\tool.jar", "127.0.0.1"));

            // 引数要素のないアプリケーションは引数なしで起動する
            Assert.Equal(
                " -cp \"tool.jar\" \"Main\"",
                JnlpParser.CreateParameter("<jnlp><resources/><application-desc main-class=\"Main\"/></jnlp>", "tool.jar", "127.0.0.1"));
        }
    }
}
