/*
 * Pairs an action with a predicate that decides whether it may run. CanExecute re-evaluates the
 * predicate on every read, and Execute runs the action without consulting it.
 */
using System;

namespace TelsaRio.Common.ViewModels
{
    public class RelayCommand
    {
        Action action;
        CommandEnabled canExecute;

        public bool CanExecute => canExecute();

        public RelayCommand(Action action, CommandEnabled canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        public void Execute()
        {
            action();
        }
    }
}
