// Stand-in for the Ragnarok library (the maker's own, not available): Log.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Ragnarok
{
    /// <summary>
    /// 実行ファイルと同じ場所の logs/log.txt と logs/error.txt にログを書きます。
    /// </summary>
    public static class Log
    {
        private static readonly object writeLock = new object();

        /// <summary>
        /// 実行ファイルのあるフォルダを取得します。
        /// </summary>
        internal static string BaseDirectory
        {
            get
            {
                var location = Assembly.GetEntryAssembly()?.Location;
                return string.IsNullOrEmpty(location)
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : Path.GetDirectoryName(location)!;
            }
        }

        /// <summary>
        /// ライブラリが読み込まれたときに logs フォルダを作ります。ログより先にそこへ書くファイルもあるためです。
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(BaseDirectory, "logs"));
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// 情報を出力します。
        /// </summary>
        public static void Info(string format, params object?[] args)
        {
            Write("INFO", Format(format, args), false);
        }

        /// <summary>
        /// デバッグ情報を出力します。
        /// </summary>
        public static void Debug(string message)
        {
            Write("DEBUG", message, false);
        }

        /// <summary>
        /// エラーを出力します。
        /// </summary>
        public static void Error(string format, params object?[] args)
        {
            Write("ERROR", Format(format, args), true);
        }

        /// <summary>
        /// 例外の内容とともにエラーを出力します。
        /// </summary>
        public static void ErrorException(Exception ex, string message)
        {
            Write("ERROR", message + Environment.NewLine + ex, true);
        }

        private static string Format(string format, object?[] args)
        {
            // 引数がなければ書式として解釈しないので、'{'を含む文もそのまま出せます。
            return (args is null || args.Length == 0) ? format : string.Format(format, args);
        }

        private static void Write(string level, string message, bool isError)
        {
            var line = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}";
            try
            {
                lock (writeLock)
                {
                    var dir = Path.Combine(BaseDirectory, "logs");
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "log.txt"), line, Encoding.UTF8);
                    if (isError)
                    {
                        File.AppendAllText(Path.Combine(dir, "error.txt"), line, Encoding.UTF8);
                    }
                }
            }
            catch (IOException)
            {
                // ログが書けなくても処理は続けます。
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// モジュール初期化子の印です(.NET Framework にはないのでここで宣言します)。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
