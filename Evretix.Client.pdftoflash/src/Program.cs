/*
 * Starts the application's message loop with a FormBase as its main window.
 */
using System;
using System.Windows.Forms;

namespace Evretix.Client.pdftoflash
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormBase());
        }
    }
}
