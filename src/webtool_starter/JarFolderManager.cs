/*
 * Prepares the download folder for JAR files. Setup takes the folder path from a resource string,
 * creates the folder if it is absent, stores the path, and deletes earlier JAR files through
 * JarClear.
 */
using System.IO;

namespace WebToolStarter
{
    /// <summary>
    /// JAR配置先管理クラス
    /// </summary>
    public class JarFolderManager
    {
        /// <summary>
        /// JARフォルダパスを取得する
        /// </summary>
        public string path { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public JarFolderManager()
        {
            this.path = string.Empty;
        }

        /// <summary>
        /// JARファイル配置フォルダを設定する
        /// </summary>
        /// <returns>
        /// JARファイル配置フォルダパス
        /// </returns>
        /// <remarks>
        /// JARファイル配置フォルダが存在しない場合は、配置フォルダを作成する
        /// また、既存フォルダ配下の古いJARファイルを削除する
        /// </remarks>
        public string Setup()
        {
            this.path = Properties.Resources.FILE_DOWNLOAD_FOLDER;

            if (!Directory.Exists(this.path))
            {
                Directory.CreateDirectory(this.path);
            }

            JarClear();

            return this.path;
        }

        /// <summary>
        /// JARファイル配置フォルダ配下のJARファイルを削除する
        /// </summary>
        public void JarClear()
        {
            // Before Setup runs, path is the empty string, so this check fails and nothing is
            // deleted.
            if (Directory.Exists(this.path))
            {
                DirectoryInfo di = new DirectoryInfo(this.path);
                foreach (FileInfo fi in di.GetFiles("*" + Properties.Resources.FILE_EXT_JAR))
                {
                    try
                    {
                        // A file that cannot be deleted is left in place, and the loop goes on
                        // with the next one.
                        fi.Delete();
                    }
                    catch { }
                }
            }
        }
    }
}
