/*
 * Main window that takes a URL, runs JavaAppStarter.JavaStart off the UI thread, and reports its
 * progress, errors, abort and success. Every starter callback is posted back to the UI thread with
 * BeginInvoke. An error or an abort returns the form to input mode, and success closes it.
 * SetReady switches between input mode and running mode. The enabled state of the Cancel button
 * doubles as the "launch in progress" flag that the closing handler reads.
 */
using System;
using System.Windows.Forms;

namespace WebToolStarter
{
    /// <summary>
    /// メイン画面
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// URL入力履歴最大件数
        /// </summary>
        private const int HISTORY_LIMIT = 10;

        /// <summary>
        /// JAR配置先管理
        /// </summary>
        private JarFolderManager jarFolder = new JarFolderManager();

        /// <summary>
        /// JavaWebStart起動
        /// </summary>
        private JavaAppStarter starter = new JavaAppStarter();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            this.Text += " " + Properties.Resources.STR_VERSION;

            // 起動スレッドからの通知は画面のスレッドで処理する
            this.starter.cbProgress += (step, text) => this.BeginInvoke((Action)(() => ShowProgress(step, text)));
            this.starter.cbError += (message) => this.BeginInvoke((Action)(() => ShowError(message)));
            // An abort only restores input and shows no message.
            this.starter.cbAbort += () => this.BeginInvoke((Action)(() => SetReady(true)));
            // Success closes the window instead of returning to input mode.
            this.starter.cbSuccess += () => this.BeginInvoke((Action)(() => this.Close()));
        }

        /// <summary>
        /// 画面表示時に入力履歴とJARファイル配置フォルダを準備する
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            this.cmbURL.LoadHistory(Properties.Resources.FILE_HISTORY_URL_FILE, HISTORY_LIMIT);
            this.jarFolder.Setup();
        }

        /// <summary>
        /// 入力したURLのJavaアプリケーションを起動する
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            string url = this.cmbURL.Text;

            // The URL is added to the history and saved before the launch outcome is known, so
            // URLs that fail to launch are kept too.
            this.cmbURL.AddHistory();
            this.cmbURL.SaveHistory();

            SetReady(false);
            // The bar's Maximum is 5, matching the five progress steps the starter reports (1 to 5
            // in the tests).
            this.pbProgress.Value = 0;
            this.txtMessage.Clear();

            // The delegate's asynchronous invocation runs JavaStart on another thread so the form
            // stays responsive. Its outcome comes back only through the starter's callbacks.
            new JavaStartDelegate(this.starter.JavaStart).BeginInvoke(url, this.jarFolder.path, null, null);
        }

        /// <summary>
        /// 起動を中止する
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Input is re-enabled by the abort callback, not here.
            this.starter.JavaStartAbort();
        }

        /// <summary>
        /// 起動中に画面を閉じる場合は起動を中止する
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel is enabled only between SetReady(false) and a later SetReady(true), so this
            // detects a running launch.
            if (this.btnCancel.Enabled)
            {
                this.starter.JavaStartAbort();
            }
        }

        /// <summary>
        /// 進捗を表示する
        /// </summary>
        /// <param name="step">進捗段階</param>
        /// <param name="text">進捗段階の通知内容</param>
        private void ShowProgress(int step, string text)
        {
            // The step must stay within 0 to 5, or ProgressBar throws.
            this.pbProgress.Value = step;
            // A null text is a step-only update that adds no line.
            if (text != null)
            {
                this.txtMessage.AppendText(text + Environment.NewLine);
            }
        }

        /// <summary>
        /// エラーメッセージを表示して再入力可能にする
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        private void ShowError(string message)
        {
            MessageBox.Show(
                message,
                Properties.Resources.ERR_HEAD,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
            // Runs only after the modal message box is dismissed.
            SetReady(true);
        }

        /// <summary>
        /// 入力可能状態を切り替える
        /// </summary>
        /// <param name="ready">入力可能にする場合はtrue</param>
        private void SetReady(bool ready)
        {
            this.cmbURL.Enabled = ready;
            this.btnStart.Enabled = ready;
            // Cancel is always the opposite of the URL box and Start.
            this.btnCancel.Enabled = !ready;
        }
    }
}
