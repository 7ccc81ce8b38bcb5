// Stand-in for the Ragnarok library (the maker's own, not available): ICommand.
namespace Ragnarok.Forms.Input
{
    /// <summary>
    /// メニューやボタンから実行されるコマンドです。
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// コマンドが実行できるかどうかを調べます。
        /// </summary>
        bool CanExecute(object? parameter);

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        void Execute(object? parameter);
    }
}
