/*
 * A combo box whose items form a most-recent-first URL history. LoadHistory fills the items from a
 * History object, AddHistory moves the current text to the top or inserts it there, and
 * SaveHistory passes all items back as strings. LoadHistory must run before AddHistory adds a new
 * entry, because that branch reads the limit from URLHistory.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;

namespace WebToolStarter
{
    /// <summary>
    /// URL入力履歴コンボボックス
    /// </summary>
    public class HistoryComboBox : ComboBox, IDisposable
    {
        /// <summary>
        /// URLの入力履歴
        /// </summary>
        public History URLHistory;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HistoryComboBox()
        {
        }

        /// <summary>
        /// URLの入力履歴を設定する
        /// </summary>
        /// <param name="file">URL入力履歴保存用ファイル</param>
        /// <param name="limit">入力履歴最大件数</param>
        public void LoadHistory(string file, int limit)
        {
            // The History object is created only once, so later calls keep the file and limit
            // given on the first call.
            if (URLHistory == null)
            {
                URLHistory = new History(file, limit);
            }

            if (File.Exists(URLHistory.file))
            {
                // Loaded entries are appended after any items already in the list.
                this.Items.AddRange(URLHistory.LoadHistory().ToArray());

                if (this.Items.Count > 0)
                {
                    this.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// URLの入力履歴を追加する
        /// </summary>
        public void AddHistory()
        {
            int index = this.FindStringExact(this.Text);

            if (index < 0)
            {
                this.Items.Insert(0, this.Text);

                // Only one item is removed, which keeps the list at the limit when it was within
                // it before the insert. For example, with limit 3, items a,b,c and new text d give
                // d,a,b.
                if (this.Items.Count > URLHistory.historyLimit)
                {
                    this.Items.RemoveAt(this.Items.Count - 1);
                }
            }
            else
            {
                // An existing entry is moved to the top and selected rather than duplicated.
                object obj = this.Items[index];

                this.Items.RemoveAt(index);
                this.Items.Insert(0, obj);
                this.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// URLの入力履歴を保存する
        /// </summary>
        public void SaveHistory()
        {
            string[] hist = this.Items.Cast<string>().ToArray();
            URLHistory.SaveHistory(hist);
        }
    }
}
