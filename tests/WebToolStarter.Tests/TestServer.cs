/*
 * In-process HTTP server on a free loopback port that gives fixed answers by path on a background
 * thread. /launch.jnlp returns the JNLP, /lib/tool.jar returns the jar bytes, /notxml.jnlp returns
 * non-XML text, /forbidden.jnlp returns 403, and anything else returns 404. /hang is never
 * answered and sets hangReceived. Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebToolStarter.Tests
{
    /// <summary>
    /// 127.0.0.1 でJNLPとJarを返すテスト用サーバ
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// /launch.jnlp が返すJNLP
        /// </summary>
        public const string JNLP =
            "<jnlp><resources><jar href=\"lib/tool.jar\"/>" +
            "<property name=\"jnlp.IP ADDRESS\" value=\"0.0.0.0\"/></resources>" +
            "<application-desc main-class=\"Tool\"><argument>arg</argument></application-desc></jnlp>";

        /// <summary>
        /// /lib/tool.jar が返す内容
        /// </summary>
        public static readonly byte[] JAR = Encoding.ASCII.GetBytes("jar contents");

        /// <summary>
        /// サーバのURL（末尾は /）
        /// </summary>
        public readonly string url;

        /// <summary>
        /// /hang への要求を受けたら通知する（応答はしない）
        /// </summary>
        public readonly ManualResetEvent hangReceived = new ManualResetEvent(false);

        private readonly HttpListener listener = new HttpListener();

        public TestServer()
        {
            // Binding port 0 lets the OS choose a free port. The probe is stopped so HttpListener
            // can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            this.listener.Prefixes.Add(this.url);
            this.listener.Start();
            // A background thread, so it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch
                {
                    // Closing the listener makes GetContext throw, and that is the loop's only
                    // exit.
                    return;
                }

                string path = context.Request.Url.AbsolutePath;
                if (path == "/hang")
                {
                    this.hangReceived.Set();
                    // The context is left open without a response, so the client waits until its
                    // own timeout or abort.
                    continue;
                }
                // /lib/tool.jar matches the jar href lib/tool.jar in the JNLP.
                byte[] body = path == "/launch.jnlp" ? Encoding.UTF8.GetBytes(JNLP)
                    : path == "/lib/tool.jar" ? JAR
                    : path == "/notxml.jnlp" ? Encoding.UTF8.GetBytes("not a jnlp")
                    : new byte[0];
                // /forbidden.jnlp is tested before the empty-body check, so it gets 403, while any
                // other empty body, such as /missing.jnlp, gets 404.
                context.Response.StatusCode = path == "/forbidden.jnlp" ? 403 : body.Length == 0 ? 404 : 200;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }
    }
}
