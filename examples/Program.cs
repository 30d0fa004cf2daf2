/*
 * Runs one example, chosen by the first command-line argument, and returns 0 when it is done; a
 * missing or unknown name prints the usage text and returns 1.
 */
using System;

namespace Brarovo.Examples
{
    /// <summary>
    /// One short example per library part, chosen by the first argument.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The settings and grid examples show WinForms forms, which need this thread to run in a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "settings":
                    SettingsExample.Run();
                    return 0;
                case "export":
                    // The export example takes an optional folder, defaulting to "export" relative
                    // to the working directory.
                    ExportExample.Run(args.Length > 1 ? args[1] : "export");
                    return 0;
                case "processors":
                    ProcessorsExample.Run();
                    return 0;
                case "grid":
                    GridExample.Run();
                    return 0;
                default:
                    Console.WriteLine("usage: Brarovo.Examples.exe settings | export <folder> | processors | grid");
                    return 1;
            }
        }
    }
}
