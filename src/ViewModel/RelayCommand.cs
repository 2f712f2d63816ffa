using System;
using System.Windows.Input;

namespace SyveDex.ViewModel
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    internal class RelayCommand<T> : ICommand
    {
        #region Fields

        #region readonly
        /// <summary>
        /// A null _canExecute means the command can always run.
        /// </summary>
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;
        #endregion // readonly

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="canExecute">The execution status logic.</param>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Predicate<T> canExecute, Action<T> execute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _canExecute = canExecute;
            _execute = execute;
        }

        #endregion // Constructors

        #region ICommand Members

        /// <summary>
        /// A failed cast or an exception in the predicate returns true, so the command stays
        /// enabled instead of throwing.
        /// </summary>
        public bool CanExecute(object parameter) { try { return _canExecute == null ? true : _canExecute((T)parameter); } catch { return true; } }

        /// <summary>
        /// Relies on WPF's CommandManager to re-query CanExecute; command sources subscribe through
        /// this event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Throws InvalidCastException if the parameter is not a T.
        /// </summary>
        public void Execute(object parameter) { _execute((T)parameter); }

        #endregion // ICommand Members
    }
}
