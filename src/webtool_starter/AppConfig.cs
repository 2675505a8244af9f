/*
 * Reads the connection-timeout text from an XML config file. Any failure returns an empty string:
 * a missing file, malformed XML, or a missing root or child element. JavaAppStarter then falls
 * back to its default.
 */
using System.Xml.Linq;

namespace WebToolStarter
{
    /// <summary>
    /// コンフィグ情報クラス
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// タイムアウト秒数を取得する
        /// </summary>
        /// <param name="file">コンフィグファイル</param>
        /// <returns>タイムアウト秒数</returns>
        public static string GetConnectTimeout(string file)
        {
            string value = string.Empty;

            try
            {
                value = XDocument.Load(file).Element(Properties.Resources.CONFIG).Element(Properties.Resources.CONFIG_CONNECT_TIMEOUT).Value;
            }
            catch { }

            return value;
        }
    }
}
