using System;
using System.Windows.Forms;

namespace WhaleWatcher
{
    /// <summary>
    /// プログラムの開始点です。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
