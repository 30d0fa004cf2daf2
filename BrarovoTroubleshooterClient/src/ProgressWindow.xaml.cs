/*
 * Code-behind for a progress window whose text comes from the Message dependency property. This
 * lets XAML bind to it, and InProgress sets it when creating the window.
 */
using System.Windows;

namespace Brarovo.Troubleshooter.Client
{
    public sealed partial class ProgressWindow
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof (string), typeof (ProgressWindow));

        public string Message
        {
            get { return (string) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
