using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Fenvaza.Simulator.Common
{
    /// <summary>
    /// ICommand that runs its action on the UI thread or on a pool task, either queued or waited
    /// for, depending on the flags set after creation.
    /// </summary>
    public class Command : ICommand
    {
        protected Action<object> execute;
        protected Func<bool> canExecute;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        ///  Command display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///  If true commands are always executed on the UI thread (default).
        /// </summary>
        public bool IsExecutedOnUiThread { get; set; }

        /// <summary>
        /// If true commands are always executed asynchronous (default) to the caller.
        /// </summary>
        public bool IsAsynchronous { get; set; }

        /// <summary>
        ///  If true a wait cursor is shown during execution.
        /// </summary>
        public bool ShowWaitCursor { get; set; }

        public static Command CreateCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            if (canExecute == null)
            {
                // A missing predicate becomes always-true, so CanExecute never calls a null
                // delegate.
                canExecute = () => true;
            }

            return new Command(execute, canExecute);
        }

        internal Command(Action<object> execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            IsAsynchronous = true;
            IsExecutedOnUiThread = true;
            ShowWaitCursor = false;
        }

        bool ICommand.CanExecute(object parameter)
        {
            return canExecute();
        }

        /// <summary>
        /// Raises the can execute changed event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Queued rather than invoked, so handlers always run on the UI thread and the caller
            // never blocks on them.
            Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            ));
        }

        /// <summary>
        /// Execute the function.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            if (IsExecutedOnUiThread)
            {
                if (IsAsynchronous)
                {
                    // Returns before the action runs; any exception surfaces on the dispatcher,
                    // not to the caller.
                    Application.Current.Dispatcher.BeginInvoke(new Action<object>(DoExcecute), parameter);
                }
                else
                {
                    // Blocks until the action finishes; called from the UI thread it runs inline.
                    Application.Current.Dispatcher.Invoke(new Action<object>(DoExcecute), parameter);
                }
            }
            else
            {
                var t = Task.Factory.StartNew(() => { DoExcecute(parameter); });
                if (!IsAsynchronous)
                {
                    // Blocking here rethrows a failure of the action wrapped in an
                    // AggregateException.
                    t.Wait();
                }
                else
                {
                    // Nobody waits on this task, so a failure is only seen through this log; with
                    // no logger it is dropped.
                    t.ContinueWith(task => FenvazaModel.Fenvaza.Fenvaza.Logger?.LogError(task.Exception.Message, task.Exception),
                        TaskContinuationOptions.OnlyOnFaulted);
                }
            }
        }

        protected virtual void DoExcecute(object parameter)
        {
            if (ShowWaitCursor)
            {
                SetCursor();
            }

            // The finally clears the wait cursor even when the action throws.
            try
            {
                execute(parameter);
            }
            finally
            {
                if (ShowWaitCursor)
                {
                    UnsetCursor();
                }
            }
        }

        /// <summary>
        /// Set wait cursor on the main window to indicate that the application is busy.
        /// </summary>
        protected void SetCursor()
        {
            InvokeOnUiThread(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));
        }

        /// <summary>
        /// Clear wait cursor on the main window.
        /// </summary>
        protected void UnsetCursor()
        {
            InvokeOnUiThread(new Action(() =>
            {
                Mouse.OverrideCursor = null;
            }));
        }

        /// <summary>
        /// Runs the action at once on the UI thread; a background thread does not wait for it,
        /// since the UI thread may be waiting for that thread (see Execute).
        /// </summary>
        private static void InvokeOnUiThread(Action action)
        {
            // Already on the UI thread, so the cursor changes before the action starts rather than
            // after.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
