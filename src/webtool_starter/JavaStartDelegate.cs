/*
 * Declares a void callback type that receives a URL and a local path.
 */
using System;

namespace WebToolStarter
{
    /// <summary>
    /// The delegate itself does no validation; handlers receive both strings unchanged.
    /// </summary>
    public delegate void JavaStartDelegate(String url, String localpath);
}
