/*
 * Commands for a view to bind. RelayCommand and its typed form call their delegate directly, with
 * an optional guard; the async pair runs it on the thread pool while a busy flag disables the
 * command until the task ends, and CanExecuteChanged is raised at both edges.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharp.Infra.Common
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is cast to T, so a parameter of another type throws here and in Execute.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter) => _execute((T)parameter);
    }

    /// <summary>
    /// Runs its action on a task; it can't execute again until that task ends. ExecuteAsync gives
    /// the task, so a caller can await the end and see the action's exception.
    /// </summary>
    public class RelayCommandAsync<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        private bool _running;

        public RelayCommandAsync(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// False while a run is in progress, whatever the guard says.
        /// </summary>
        public bool CanExecute(object parameter) => !_running && (_canExecute == null || _canExecute((T)parameter));

        /// <summary>
        /// Binding calls this one; the returned task is discarded, so the view neither waits for it
        /// nor receives its exception.
        /// </summary>
        public void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter)
        {
            // Marked running before the action is queued, so a second Execute in the meantime sees
            // CanExecute false; the finally clears the flag even when the action throws, and the
            // exception then leaves the awaited task.
            SetRunning(true);
            try
            {
                await Task.Run(() => _execute((T)parameter));
            }
            finally
            {
                SetRunning(false);
            }
        }

        private void SetRunning(bool running)
        {
            _running = running;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RelayCommandAsync : RelayCommandAsync<object>
    {
        /// <summary>
        /// Parameterless delegates are wrapped to ignore the object parameter; a null guard stays
        /// null, so CanExecute then depends only on the running flag.
        /// </summary>
        public RelayCommandAsync(Action execute, Func<bool> canExecute = null)
            : base(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }
    }
}
