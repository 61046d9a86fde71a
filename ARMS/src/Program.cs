using System;
using System.Windows.Forms;

namespace ARMS
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any form is created; Windows Forms throws once a window exists.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FirmwareUpgrade());
        }
    }
}
