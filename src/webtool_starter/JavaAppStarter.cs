/*
 * Downloads a JNLP file over HTTP or HTTPS and fetches the JAR it names into a local folder. It
 * then resolves the server's IP address and starts the bundled java.exe with system properties,
 * class path and main class built from the JNLP. JavaStart runs these steps in order and reports
 * through the cbProgress, cbSuccess, cbAbort and cbError events instead of throwing. The webreq
 * field holds whichever request is in flight, so JavaStartAbort can both signal AbortEvent and
 * cancel that request. Each network step replaces webreq and clears it again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace WebToolStarter
{
    /// <summary>
    /// JavaWebStart起動クラス
    /// </summary>
    public class JavaAppStarter
    {
        /// <summary>
        /// 通信タイムアウト
        /// </summary>
        private const int TIMEOUT = 30;

        /// <summary>
        /// 設定ファイル名
        /// </summary>
        private const string CONFIG_FILE = "config.txt";

        /// <summary>
        /// Java実行ファイル
        /// </summary>
        private static readonly string JAVA_EXE = Path.Combine("jre", "bin", "java.exe");

        /// <summary>
        /// 通信タイムアウト秒
        /// </summary>
        private int timeout;

        /// <summary>
        /// JAVA起動完了待ち時間
        /// </summary>
        private const int WAIT_COMPLETE_START = 3000;

        /// <summary>
        /// 中止通知
        /// </summary>
        private AutoResetEvent AbortEvent;

        /// <summary>
        /// 通信用Httpオブジェクト
        /// </summary>
        private WebRequest webreq;

        /// <summary>
        /// TLS1.1通信バージョン値
        /// </summary>
        private const int TLS11 = 0x0300;

        /// <summary>
        /// TLS1.2通信バージョン値
        /// </summary>
        private const int TLS12 = 0x0C00;

        /// <summary>
        /// HTTPSスキーマの文字列
        /// </summary>
        private const string SecureHTTP = "https";

        /// <summary>
        /// エラー通知
        /// </summary>
        public event Action<string> cbError;

        /// <summary>
        /// 進捗通知
        /// </summary>
        public event Action<int, string> cbProgress;

        /// <summary>
        /// 正常終了
        /// </summary>
        public event Action cbSuccess;

        /// <summary>
        /// 中止通知
        /// </summary>
        public event Action cbAbort;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public JavaAppStarter()
        {
            // Starts unsignaled; JavaStartAbort sets it and the worker polls it with WaitOne(0).
            // Because this is an AutoResetEvent, a WaitOne(0) that finds it set also resets it.
            AbortEvent = new AutoResetEvent(false);

            // Any text that is not an integer falls back to TIMEOUT, including the empty string
            // AppConfig returns on failure. For example, a config value of 45 becomes 45000 ms,
            // and a missing value becomes 30000 ms.
            if (!int.TryParse(AppConfig.GetConnectTimeout(CONFIG_FILE), out timeout))
            {
                timeout = TIMEOUT;
            }
            timeout *= 1000; //ミリ秒にする
        }

        /// <summary>
        /// Javaアプリケーションの起動（別スレッドで行う。エントリーポイント）
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="localpath">Jarファイル保存先フォルダ</param>
        public void JavaStart(string url, string localpath)
        {
            try
            {
                // Clears a signal left over from an earlier run, such as one raised when a request
                // was cancelled and the RequestCanceled path never polled the event. Without this,
                // the first check would report an abort at once.
                AbortEvent.Reset();

                // JNLP取得
                string jnlp = DownloadJNLP(url);
                // Polled between steps because an abort that arrives while no request is active
                // throws nothing. The first poll that sees the signal raises cbAbort and ends the
                // run.
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                    return;
                }
                // Progress steps run from 1 to 5; only step 1 (the raw JNLP text) and step 3 (the
                // resolved address) carry a message.
                if (this.cbProgress != null) { this.cbProgress(1, jnlp); }

                // JarファイルのFullPath取得
                string dlurl = JnlpParser.GetJarFileName(jnlp);

                // ローカル保存ファイル名(一時IDをつけたもの)
                string uniqueName = Tools.GetUniqueFileName(Path.GetFileNameWithoutExtension(dlurl), Path.GetExtension(dlurl));
                // The JAR is saved in localpath under a time-based name, e.g. tool.jar becomes
                // tool_ followed by 17 hex digits and .jar.
                string localfile = Tools.AdjustPath(localpath) + uniqueName;

                // Jarファイル取込み（引数のURLより、相対パスでダウンロードする）
                DownloadFile(url, dlurl, localfile);
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                    return;
                }
                if (this.cbProgress != null) { this.cbProgress(2, null); }

                // 接続先IPアドレス取得
                string ip = GetAddressByUrl(url);
                // GetAddressByUrl turns any lookup failure into a NameResolutionFailure
                // WebException, so a DNS problem reaches the WebException handler.
                if (this.cbProgress != null) { this.cbProgress(3, "Connecting Address : " + ip); }

                // JavaWebStart起動コマンド生成
                string param = JnlpParser.CreateParameter(jnlp, localfile, ip);
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                    return;
                }
                if (this.cbProgress != null) { this.cbProgress(4, null); }

                // JavaWebStart起動
                StartJavaApp(param);
                if (this.cbProgress != null) { this.cbProgress(5, null); }
                // A fixed 3000 ms wait after starting java.exe before success is reported.
                Thread.Sleep(WAIT_COMPLETE_START);
                if (this.cbSuccess != null) { this.cbSuccess(); }
            }
            // キャンセルの時
            catch (WebException we)
            {
                // Aborting webreq makes a pending GetResponse or read fail with RequestCanceled,
                // which is reported as an abort. Other statuses are translated by
                // GetWebErrorMessage.
                if (we.Status == WebExceptionStatus.RequestCanceled)
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                }
                else
                {
                    if (this.cbError != null) { this.cbError(GetWebErrorMessage(we)); }
                }
            }
            catch (NotSupportedException nse)
            {
                // 中止中は除外
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                    return;
                }
                // A NotSupportedException thrown from a member whose name contains
                // SecurityProtocol, such as the ServicePointManager.SecurityProtocol setter used
                // in SecureSetting, is reported as an unsupported TLS version. Any other gets the
                // generic wrapped message.
                if (nse.TargetSite != null && nse.TargetSite.Name.IndexOf("SecurityProtocol") >= 0)
                {
                    // TLSバージョン非対応
                    if (this.cbError != null) { this.cbError(Properties.Resources.ERR_SYSTEM_NOT_SUPPORTED); }
                }
                else
                {
                    string errMsg = Properties.Resources.ERR_OTHER + nse.Message + Properties.Resources.ERR_OTHER_E;
                    if (this.cbError != null) { this.cbError(errMsg); }
                }
            }
            catch (UriFormatException)
            {
                // 中止中は除外
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                }
                else
                {
                    // Raised when the URL or the JAR href cannot be parsed as a URI.
                    if (this.cbError != null) { this.cbError(Properties.Resources.ERR_URL_FORMAT); }
                }
            }
            catch (XmlException)
            {
                // 中止中は除外
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                }
                else
                {
                    // JnlpParser's XDocument.Parse throws this when the downloaded text is not
                    // well-formed XML.
                    if (this.cbError != null) { this.cbError(Properties.Resources.ERR_PRODUCTS_NOT_SUPPORTED); }
                }
            }
            catch (Exception e)
            {
                // 中止中は除外
                if (this.AbortEvent.WaitOne(0))
                {
                    if (this.cbAbort != null) { this.cbAbort(); }
                }
                else
                {
                    // Covers failures such as a missing JNLP element or attribute, or java.exe
                    // failing to start.
                    string errMsg = Properties.Resources.ERR_OTHER + e.Message + Properties.Resources.ERR_OTHER_E;
                    if (this.cbError != null) { this.cbError(errMsg); }
                }
            }
        }

        /// <summary>
        /// WebExceptionから判定されないかもしれない詳細EMessage内容を取得
        /// </summary>
        /// <param name="we">WebException</param>
        /// <returns>Message内容文</returns>
        private string GetWebErrorMessage(WebException we)
        {
            // The message comes from one of three sources. The first is the HTTP status. The
            // second is a status-to-message table, in which send failures and protocol violations
            // share the port message. The third is the exception text wrapped in ERR_OTHER and
            // ERR_OTHER_E.
            string strErrMsg;

            // 簡易切り分けが利用できる場合
            if (we.Status == WebExceptionStatus.ProtocolError)
            {
                // ProtocolError means the server answered with an HTTP error status. Only 403 gets
                // its own message; any other status, e.g. 500, is reported as not found.
                if (((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.Forbidden)
                {
                    // アクセス禁止
                    strErrMsg = Properties.Resources.ERR_CONNECT_ACCESSLIMIT;
                }
                else
                {
                    // ファイルが見つからない
                    strErrMsg = Properties.Resources.ERR_CONNECT_NOTFOUND;
                }
            }
            // 簡易切り分けが利用できない場合
            else if (new Dictionary<WebExceptionStatus, string>
             {
                 { WebExceptionStatus.Timeout, Properties.Resources.ERR_TIMEOUT },
                 { WebExceptionStatus.ConnectFailure, Properties.Resources.ERR_CONNECT_CANTCONNECT },
                 { WebExceptionStatus.NameResolutionFailure, Properties.Resources.ERR_DNS },
                 { WebExceptionStatus.SendFailure, Properties.Resources.ERR_PORTNUM },
                 { WebExceptionStatus.ServerProtocolViolation, Properties.Resources.ERR_PORTNUM },
                 { WebExceptionStatus.SecureChannelFailure, Properties.Resources.ERR_TLSVER }
             }.TryGetValue(we.Status, out strErrMsg) == false)
            {
                // 第3階層のEMessage内容
                strErrMsg = Properties.Resources.ERR_OTHER + we.Message + Properties.Resources.ERR_OTHER_E;
            }

            return strErrMsg;
        }

        /// <summary>
        /// JavaWebStartの起動を中止する
        /// </summary>
        public void JavaStartAbort()
        {
            // The event is set before the request is aborted, so the abort is already visible when
            // the worker reaches its next check or catch block.
            this.AbortEvent.Set();
            // Between steps webreq is null, and only the event stops the run.
            if (this.webreq != null)
            {
                webreq.Abort();
            }
        }

        /// <summary>
        /// JNLPファイル(起動用Jar情報保持パラメータ)をダウンロードする
        /// </summary>
        /// <param name="url">URL</param>
        /// <returns>JNLPファイル内容</returns>
        private string DownloadJNLP(string url)
        {
            string jnlpContents = string.Empty;
            WebResponse webres = null;

            try
            {
                // HTTPSセキュア設定
                SecureSetting(url);

                // TLS通信のためガード
                if (this.webreq != null) { this.webreq.Abort(); }

                this.webreq = null;
                // The request is stored in the field before GetResponse blocks, which lets
                // JavaStartAbort cancel it; the timeout is the configured value in milliseconds.
                this.webreq = WebRequest.Create(url);
                this.webreq.Timeout = this.timeout;

                webres = webreq.GetResponse();

                // 正常時
                using (Stream strm = webres.GetResponseStream())
                using (StreamReader sr = new StreamReader(strm, Encoding.UTF8))
                {
                    // The body is read as UTF-8, and the response's Content-Type charset is not
                    // consulted.
                    jnlpContents = sr.ReadToEnd();
                    sr.Close();
                    strm.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // スローされたErrorを種別判定時に使用しているため、ここでは位置を触らない
                if (webres != null) { webres.Close(); }
                // Nulling the field after the response is closed means an abort between steps has
                // no request to cancel.
                if (this.webreq != null) { this.webreq.Abort(); }
                this.webreq = null;
            }

            return jnlpContents;
        }

        /// <summary>
        /// Jarファイルをダウンロードする
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="downLoadFile">ダウンロードファイル</param>
        /// <param name="SaveFile">保存ファイル</param>
        private void DownloadFile(string url, string downLoadFile, string SaveFile)
        {
            // The JAR href is resolved against the JNLP URL. A relative href such as lib/tool.jar
            // under a URL ending in /app/start.jnlp gives .../app/lib/tool.jar; an absolute href
            // is used as it is.
            Uri uri = new Uri(new Uri(url), downLoadFile);
            url = uri.OriginalString;

            WebResponse webres = null;
            try
            {
                // HTTPSセキュア設定
                SecureSetting(url);

                // TLS通信のため
                if (this.webreq != null) { this.webreq.Abort(); }

                this.webreq = null;
                this.webreq = WebRequest.Create(url);
                this.webreq.Timeout = this.timeout;

                webres = webreq.GetResponse();

                // 正常時
                using (Stream readstrm = webres.GetResponseStream())
                using (FileStream writestrm = new FileStream(SaveFile, FileMode.Create, FileAccess.Write))
                {
                    // Copies in 4096-byte chunks until Read returns 0. FileMode.Create replaces
                    // any existing file with the same name.
                    byte[] buf = new byte[4096];
                    int size;
                    while ((size = readstrm.Read(buf, 0, buf.Length)) != 0)
                    {
                        writestrm.Write(buf, 0, size);
                    }
                    writestrm.Close();
                    readstrm.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // スローされたErrorを種別判定時に使用しているため、ここでは位置を触らない
                if (webres != null) { webres.Close(); }
                if (this.webreq != null) { this.webreq.Abort(); }
                this.webreq = null;
            }
        }

        /// <summary>
        /// 指定したUrlよりIPアドレスを取得する
        /// </summary>
        /// <param name="url">Httpにより解析するURL</param>
        /// <returns>IPアドレス</returns>
        private string GetAddressByUrl(string url)
        {
            try
            {
                // TLS通信のため
                if (this.webreq != null) { this.webreq.Abort(); }

                this.webreq = null;
                this.webreq = WebRequest.Create(url);
                // The WebRequest is created only to parse the URL, and the first address that DNS
                // returns for its host is used.
                return Dns.GetHostAddresses(this.webreq.RequestUri.DnsSafeHost)[0].ToString();
            }
            catch
            {
                // Every failure here becomes NameResolutionFailure, including an unparsable URL or
                // an empty address list, so the user sees the DNS message.
                throw new WebException("NameResolutionFailure.", WebExceptionStatus.NameResolutionFailure);
            }
            finally
            {
                if (this.webreq != null) { this.webreq.Abort(); }
                this.webreq = null;
            }
        }

        /// <summary>
        /// HTTPSスキーマの場合、TLSバージョンを設定する
        /// </summary>
        /// <param name="uri">接続先URL</param>
        private void SecureSetting(string uri)
        {
            // サーバーの証明書を検証して通信する
            ServicePointManager.ServerCertificateValidationCallback =
                new RemoteCertificateValidationCallback(
                    (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                );

            // The certificate callback set above is process-wide and accepts a server certificate
            // only when SslPolicyErrors is None. Uri reports the scheme in lowercase, so an
            // uppercase HTTPS URL also matches.
            Uri uriObj = new Uri(uri);
            if (uriObj != null && uriObj.Scheme.Equals(SecureHTTP))
            {
                // |= keeps the protocols already enabled and adds TLS 1.1 and 1.2; setting an
                // unsupported value throws the NotSupportedException that JavaStart checks for.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            else
            {
                // For a non-https URL the process-wide setting is reset, dropping any additions
                // made for an earlier https request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            }
        }

        /// <summary>
        /// JavaWebStartを起動する
        /// </summary>
        /// <param name="param">起動時の実行引数</param>
        private void StartJavaApp(string param)
        {
            Process p = new Process();
            p.StartInfo.FileName = JAVA_EXE;
            p.StartInfo.Arguments = param;
            p.StartInfo.CreateNoWindow = true;
            // CreateNoWindow only takes effect with UseShellExecute false. The Process object is
            // not kept, so the app's exit is not observed.
            p.StartInfo.UseShellExecute = false;
            p.Start();
        }
    }
}
