// Stand-in for the Ragnarok library (the maker's own, not available): RagnarokException.
using System;

namespace Ragnarok
{
    /// <summary>
    /// ライブラリ内で使われる例外です。
    /// </summary>
    [Serializable]
    public class RagnarokException : Exception
    {
        public RagnarokException(string message) : base(message) { }
    }
}
