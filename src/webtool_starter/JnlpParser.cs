/*
 * Reads JNLP XML with LINQ to XML, taking element and attribute names from resource strings.
 * GetJarFileName returns the href of the first jar element across the resources elements.
 * CreateParameter builds a java.exe argument string from the first resources element's properties,
 * the saved JAR path, the main class and an optional argument. Every quoted value passes through
 * EscapeArgument.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WebToolStarter
{
    /// <summary>
    /// JNLP解析クラス
    /// </summary>
    public class JnlpParser
    {
        /// <summary>
        /// JNLPの要素からJarファイル名を取得する（uri属性から取得する。XPath:/jnlp/resources/jar/@href）
        /// </summary>
        /// <param name="jnlpString">JNLPファイル内容</param>
        /// <returns>Jarファイル名</returns>
        public static string GetJarFileName(string jnlpString)
        {
            string text = string.Empty;

            try
            {
                // Throws XmlException on malformed text, InvalidOperationException from First()
                // when there is no jar element, and NullReferenceException when the root or href
                // is missing.
                text = XDocument.Parse(jnlpString)
                    .Element(Properties.Resources.JNLP)
                        .Elements(Properties.Resources.JNLP_RESOURCES)
                            .Elements(Properties.Resources.JNLP_RESOURCES_JAR).First()
                                .Attribute(Properties.Resources.JNLP_HREF)
                                    .Value;
            }
            catch
            {
                throw;
            }

            return text;
        }

        /// <summary>
        /// JNLPからJavaWebStart起動用コマンドを生成する
        /// </summary>
        /// <param name="jnlpString">JNLPファイル内容</param>
        /// <param name="runFile">Jarファイル名</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <returns>コマンド文字列</returns>
        public static string CreateParameter(string jnlpString, string runFile, string ipAddr)
        {
            // The result starts with a space. For example, property a=b, JAR C:\dl\t.jar and main
            // class M give  -D"a"="b" -cp "C:\dl\t.jar" "M".
            string text = string.Empty;

            try
            {
                XElement jnlp = XDocument.Parse(jnlpString).Element(Properties.Resources.JNLP);

                // 起動要素
                foreach (XElement property in jnlp
                        .Element(Properties.Resources.JNLP_RESOURCES)
                            .Elements(Properties.Resources.JNLP_RESOURCES_PROPERTY))
                {
                    // 属性要素
                    XAttribute xname = property.Attribute(Properties.Resources.JNLP_NAME);
                    XAttribute xvalue = property.Attribute(Properties.Resources.JNLP_VALUE);

                    // IPアドレスに置き換え
                    if (xname.Value == "jnlp.IP ADDRESS")
                    {
                        // The property named jnlp.IP ADDRESS keeps its name, but its value becomes
                        // the resolved address.
                        text += " -D\"" + EscapeArgument(xname.Value) + "\"=\"" + EscapeArgument(ipAddr) + "\"";
                    }
                    else
                    {
                        text += " -D\"" + EscapeArgument(xname.Value) + "\"=\"" + EscapeArgument(xvalue.Value) + "\"";
                    }
                }

                // 起動JarファイルをCPに設定
                text += " -cp \"" + EscapeArgument(runFile) + "\"";

                XElement application = jnlp.Element(Properties.Resources.JNLP_APPLICATION);

                // 起動メインクラスを設定
                XAttribute mainClass = application.Attribute(Properties.Resources.JNLP_MAINCLASS);
                text += " \"" + EscapeArgument(mainClass.Value) + "\"";

                // 引数を設定（引数要素がない場合は設定しない）
                XElement argument = application.Element(Properties.Resources.JNLP_ARGUMENT);
                // Only the first argument element is used.
                if (argument != null)
                {
                    text += " \"" + EscapeArgument(argument.Value) + "\"";
                }
            }
            catch
            {
                throw;
            }

            return text;
        }

        /// <summary>
        /// 二重引用符で囲む実行引数の値をエスケープする
        /// </summary>
        /// <param name="value">引数の値</param>
        /// <returns>エスケープした値</returns>
        private static string EscapeArgument(string value)
        {
            // Null or empty input is returned unchanged, and callers then write it as an empty
            // quoted value.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                // Backslashes are counted, not written, until the next character decides how many
                // are needed.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote, e.g. a\"b becomes a\\\"b.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes before any other character are literal and are kept as they are.
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so the closing quote that the caller appends is not
            // escaped, e.g. dir\ becomes dir\\.
            sb.Append('\\', backslashes * 2);

            return sb.ToString();
        }
    }
}
