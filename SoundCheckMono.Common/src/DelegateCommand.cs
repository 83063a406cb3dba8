using System;
using System.Windows.Input;

namespace SoundCheckMono.Common {
	/// <summary>
	/// Creates an ICommand which uses delegates to implement ICommand methods
	/// </summary>
	public class DelegateCommand : ICommand {

		#region Private Fields
		private readonly Predicate<object> _canExecute;
		private readonly Action<object> _execute;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DelegateCommand"/> class that encapsulates all logic necessary for this command.
		/// <param name="canExecute">A Func to determine if the command can execute</param>
		/// <param name="execute">An Action to perform when the command executes</param>
		/// </summary>
		public DelegateCommand(Action<object> execute)
			: this(execute, null) {
		}

		public DelegateCommand(Action<object> execute, Predicate<object> canExecute) {
			_execute = execute;
			_canExecute = canExecute;
		}

		#region ICommand Members
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) {
			// With no predicate the command can always execute, whatever the parameter.
			return (_canExecute == null) ? true : _canExecute(parameter);
		}

		public void Execute(object parameter) {
			_execute(parameter);
		}

		/// <summary>
		/// Raising is left to the owner, since nothing in this class changes the result of
		/// CanExecute. A null check guards against having no subscribers.
		/// </summary>
		public void RaiseCanExecuteChanged() {
			if (CanExecuteChanged != null) {
				CanExecuteChanged(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
