/*
 * Opens the course window on the port in the first argument, or 8080 without one.
 */
using System;
using System.Windows.Forms;

namespace Captivate_exe_cpp
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args.Length > 0 ? int.Parse(args[0]) : 8080));
        }
    }
}
