/*
 * Path and file-name helpers used when building the local path for the downloaded JAR.
 */
using System;
using System.IO;

namespace WebToolStarter
{
    /// <summary>
    /// ツール外部クラス
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// フォルダパスの区切り文字を調整する
        /// </summary>
        /// <param name="path">フォルダパス</param>
        /// <returns>区切り文字を調整したフォルダパス</returns>
        public static string AdjustPath(string path)
        {
            // For example, C:\jar becomes C:\jar\, while C:\jar\ is unchanged; a null path throws.
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }

        /// <summary>
        /// 指定した文字列をベースに一時刻印/一時ID付きのファイル名を取得する
        /// </summary>
        /// <param name="name">ベースとなるファイル名</param>
        /// <param name="ext">ファイル拡張子</param>
        /// <returns>一時刻印+一時ID付ファイル名</returns>
        public static string GetUniqueFileName(string name, string ext)
        {
            Random r = new Random();
            // Appends _ plus DateTime.Now.Ticks as 16 uppercase hex digits and one random hex
            // digit from 0 to F, e.g. tool and .jar give tool_ followed by 17 hex digits and .jar.
            return name + string.Format("_{0:X16}{1:X1}", DateTime.Now.Ticks, r.Next(16)) + ext;
        }
    }
}
