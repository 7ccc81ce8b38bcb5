// Stand-in for the Ragnarok library (the maker's own, not available): AssemblyAccessor.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ragnarok.Utility.AssemblyUtility
{
    /// <summary>
    /// アセンブリの名前、バージョン、著作権を取得します。
    /// </summary>
    public class AssemblyAccessor
    {
        /// <summary>
        /// パスで指定したアセンブリの情報を読みます。読み込み済みならそれを使います。
        /// </summary>
        /// <param name="disposeNeeded">
        /// アセンブリを持ち主として解放するかどうか。.NET Frameworkでは読み込んだアセンブリを
        /// 解放できないので、どちらでも後に残す後始末はありません。
        /// </param>
        public AssemblyAccessor(string assemblyPath, bool disposeNeeded)
        {
            var fullPath = Path.GetFullPath(assemblyPath);
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .FirstOrDefault(a => string.Equals(a.Location, fullPath, StringComparison.OrdinalIgnoreCase))
                ?? Assembly.LoadFrom(fullPath);

            var name = assembly.GetName();
            Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title is string title && title.Length > 0
                ? title
                : name.Name;
            Version = name.Version?.ToString() ?? string.Empty;
            Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
        }

        /// <summary>
        /// タイトル(無ければアセンブリ名)を取得します。
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// バージョンを取得します。
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// 著作権表示を取得します。
        /// </summary>
        public string Copyright { get; }
    }
}
