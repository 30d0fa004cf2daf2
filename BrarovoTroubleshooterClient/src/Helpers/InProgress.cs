/*
 * Shows a modeless progress window owned by the application's main window and returns a handle
 * whose disposal closes it, so callers can wrap long work in a using block.
 */
using System;
using System.Reactive.Disposables;

namespace Brarovo.Troubleshooter.Client.Helpers
{
    internal static class InProgress
    {
        public static IDisposable Run()
        {       
            var progressWindow = new ProgressWindow
                                 {
                                     Owner = System.Windows.Application.Current.MainWindow,
                                     Message = Resources.WaitWhileDataCollection
                                 };
            progressWindow.Show();

            return Disposable.Create(() => { progressWindow.Close(); });
        }
    }
}
