using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    /// <summary>
    /// Command that starts an async method without awaiting it; an exception of that method goes
    /// to the error handler if one is given.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> mExecute;
        private readonly Func<bool> mCanExecute;
        private readonly IErrorHandler mErrorHandler;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<Task> execute)
            : this(execute, null, null)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null, IErrorHandler errorHandler = null)
        {
            mExecute = execute;
            mCanExecute = canExecute;
            mErrorHandler = errorHandler;
        }

        /// <summary>
        /// Without a canExecute function the command can always run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return mCanExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                ExecuteAsync().FireAndForgetSafeAsync(mErrorHandler);
            }
        }

        // Wraps the call so an exception thrown before the method's first await also reaches
        // the error handler.
        private async Task ExecuteAsync()
        {
            await mExecute();
        }
    }
}
