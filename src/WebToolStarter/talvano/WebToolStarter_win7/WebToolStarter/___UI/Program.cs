using System;
using System.Windows.Forms;

namespace WebToolStarter
{
    public delegate void JavaStartDelegate(String url, String localpath);
}
