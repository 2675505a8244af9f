/*
 * Keeps a newest-first list of URLs in a UTF-8 text file, one per line, capped at a fixed count.
 * Reading and writing both cut the list to the cap, so the oldest entries fall off as long as
 * callers pass the list newest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WebToolStarter
{
    /// <summary>
    /// URL入力履歴クラス
    /// </summary>
    public class History
    {
        /// <summary>
        /// URL入力履歴保存用ファイルを取得する
        /// </summary>
        public string file { get; private set; }

        /// <summary>
        /// 入力履歴最大件数を取得する
        /// </summary>
        public int historyLimit { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="file">URL入力履歴保存用ファイル</param>
        /// <param name="limit">入力履歴最大件数</param>
        public History(string file, int limit)
        {
            this.file = file;
            this.historyLimit = limit;
        }

        /// <summary>
        /// URLの入力履歴を読み込む
        /// </summary>
        /// <returns>URLの入力履歴（新しい順）</returns>
        public IEnumerable<string> LoadHistory()
        {
            // Blank lines are dropped before the cap is applied, so they never use up a slot. With
            // a limit of 3 and lines "", a, b, c, d, this returns a, b, c.
            return File.ReadAllLines(this.file, Encoding.UTF8)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Take(this.historyLimit);
        }

        /// <summary>
        /// URLの入力履歴を保存する
        /// </summary>
        /// <param name="hist">URLの入力履歴（新しい順）</param>
        public void SaveHistory(string[] hist)
        {
            // Only the first historyLimit entries are written. Anything after them, the oldest, is
            // lost.
            File.WriteAllLines(this.file, hist.Take(this.historyLimit), Encoding.UTF8);
        }
    }
}
