/*
 * Wraps an async method in ICommand. One flag, shared by CanExecute and Execute, is set for the
 * whole await and cleared in finally, even when the method throws, so the command works again
 * afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolroNia.ViewModels.Base
{
    /// <summary>
    /// A command that runs an async method; a second tap while it runs is ignored.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private bool _isExecuting;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<Task> execute) : this(parameter => execute())
        {
        }

        public AsyncCommand(Func<object, Task> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return !_isExecuting;
        }

        public async void Execute(object parameter)
        {
            if (_isExecuting)
            {
                return;
            }
            _isExecuting = true;
            // The event is raised on both edges, so bound buttons turn disabled while the method
            // runs and enabled again afterwards.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
