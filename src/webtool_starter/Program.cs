/*
 * Entry point that allows one running copy per executable. If another process with the same name
 * and executable path exists, its main window is restored and brought to the front, and this
 * process ends. Otherwise frmMain runs. An unhandled UI-thread exception shows its message wrapped
 * in ERR_OTHER and ERR_OTHER_E, and the application then exits.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace WebToolStarter
{
    static class Program
    {
        /// <summary>
        /// The ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // スレッドで例外が発生した時に呼ばれるイベントハンドラを設定
            Application.ThreadException += (sender, e) =>
            {
                try
                {
                    // 例外のメッセージを表示して終了
                    MessageBox.Show(
                        Properties.Resources.ERR_OTHER + e.Exception.Message + Properties.Resources.ERR_OTHER_E,
                        Properties.Resources.ERR_HEAD,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
                // 終了処理
                finally
                {
                    // Exit is called even if showing the message box fails.
                    Application.Exit();
                }
            };

            // Checked before any window is created, so a second copy shows no form of its own.
            Process pPrevious = GetPreviousProcess();
            if (pPrevious != null)
            {
                WakeupWindow(pPrevious.MainWindowHandle);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

        /// <summary>
        /// 指定したウィンドウハンドルのウィンドウをアクティブにする
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        public static void WakeupWindow(IntPtr hWnd)
        {
            // IsIconic is true for a minimized window, and only then is the window restored before
            // activation.
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, SW_RESTORE);
            }
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// 起動済プロセス情報取得
        /// </summary>
        /// <returns>起動済プロセス（存在しない場合はnull）</returns>
        public static Process GetPreviousProcess()
        {
            Process curr = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcessesByName(curr.ProcessName);
            foreach (Process p in procs)
            {
                // The own process is excluded by Id and the path comparison ignores case; the
                // first match is returned.
                if ((p.Id != curr.Id) &&
                (string.Compare(p.MainModule.FileName,
                curr.MainModule.FileName, true) == 0))
                {
                    return p;
                }
            }
            return null;
        }
    }

}
