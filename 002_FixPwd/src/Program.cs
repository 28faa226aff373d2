/*
 * Starts the Windows Forms application on an STA thread with Form1 as its main window.
 */
using System;
using System.Windows.Forms;

namespace FixPwd
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
