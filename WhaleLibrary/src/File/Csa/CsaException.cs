using System;
using System.Runtime.Serialization;

namespace WhaleLibrary.File.Csa
{
    /** CSAファイルに関する例外 */
    [Serializable]
    public class CsaException : WhaleLibraryException
    {
        /** デフォルトのコンストラクタ */
        public CsaException()
        {
            // Nothing to do.
        }

        /** エラーメッセージのみを指定するコンストラクタ */
        public CsaException(string? message) : base(message)
        {
            // Nothing to do.
        }

        /**
         * エラーメッセージと <see cref="Exception" /> オブジェクトを指定するコンストラクタ
         * 元となる <see cref="Exception" /> がある場合のエラー捕捉時はこちらを使用する
         */
        public CsaException(string? message, Exception? innerException) : base(message, innerException)
        {
            // Nothing to do.
        }

        /** シリアライズに対応するコンストラクタ */
        protected CsaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Nothing to do.
        }
    }
}
