/*
 * Wraps a parameterless action as a WPF command. Its availability is not computed but switched
 * explicitly by Enable and Disable, and each real switch raises CanExecuteChanged so bound
 * controls query CanExecute again.
 */
using System;
using System.Windows.Input;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Brarovo.Troubleshooter.Client.Helpers
{
    public sealed class RelayCommand : ICommand
    {
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return isEnabled;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The command parameter is ignored, and the action runs regardless of isEnabled; only
        /// callers that check CanExecute respect the switch.
        /// </summary>
        public void Execute(object parameter)
        {
            execute();
        }

        public RelayCommand([NotNull] Action execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
        }

        public void Enable()
        {
            // Repeated calls return early so no change event fires when the state does not
            // actually change.
            if (isEnabled)
            {
                return;
            }

            isEnabled = true;
            OnCanExecuteChanged();
        }

        public void Disable()
        {
            if (!isEnabled)
            {
                return;
            }

            isEnabled = false;
            OnCanExecuteChanged();
        }


        private void OnCanExecuteChanged()
        {
            // Copying the delegate to a local keeps it non-null between the check and the call
            // even if the last handler unsubscribes in between.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private readonly Action execute;

        /// <summary>
        /// Commands start enabled.
        /// </summary>
        private bool isEnabled = true;
    }
}
