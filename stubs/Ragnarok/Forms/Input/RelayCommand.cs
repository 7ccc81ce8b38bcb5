// Stand-in for the Ragnarok library (the maker's own, not available): RelayCommand.
using System;

namespace Ragnarok.Forms.Input
{
    /// <summary>
    /// 実行と実行可否の判定をハンドラに任せるコマンドです。
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly EventHandler<ExecutedRelayEventArgs> executed;
        private readonly EventHandler<CanExecuteRelayEventArgs>? canExecute;

        /// <summary>
        /// 常に実行できるコマンドを作ります。
        /// </summary>
        public RelayCommand(EventHandler<ExecutedRelayEventArgs> executed)
            : this(executed, null)
        {
        }

        /// <summary>
        /// 実行可否をハンドラで判定するコマンドを作ります。
        /// </summary>
        public RelayCommand(EventHandler<ExecutedRelayEventArgs> executed,
                            EventHandler<CanExecuteRelayEventArgs>? canExecute)
        {
            this.executed = executed ?? throw new ArgumentNullException(nameof(executed));
            this.canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
        {
            if (this.canExecute is null)
            {
                return true;
            }
            var e = new CanExecuteRelayEventArgs(this, parameter);
            this.canExecute(this, e);
            return e.CanExecute;
        }

        public void Execute(object? parameter)
        {
            this.executed(this, new ExecutedRelayEventArgs(parameter));
        }
    }
}
