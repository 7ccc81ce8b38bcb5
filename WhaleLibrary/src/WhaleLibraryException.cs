using System;
using System.Runtime.Serialization;

namespace WhaleLibrary {
	/// <summary>
	/// Whale 程序库异常。
	/// </summary>
	[Serializable]
	public class WhaleLibraryException : Exception {
		/// <summary>
		/// 初始化 WhaleLibrary.WhaleLibraryException 类的新实例。
		/// </summary>
		public WhaleLibraryException() { }
		/// <summary>
		/// 使用指定的错误消息初始化 WhaleLibrary.WhaleLibraryException 类的新实例。
		/// </summary>
		/// <param name="message">描述错误的消息。</param>
		public WhaleLibraryException(string message) : base(message) { }
		/// <summary>
		/// 使用指定的错误消息和对作为此异常原因的内部异常的引用初始化 @WhaleLibrary.WhaleLibraryException 类的新实例。
		/// </summary>
		/// <param name="message">解释异常原因的错误消息。</param>
		/// <param name="innerException">导致当前异常的异常。如果 innerException 参数不为空引用，则在处理内部异常的 catch 块中引发当前异常。</param>
		public WhaleLibraryException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// 使用序列化数据初始化 WhaleLibrary.WhaleLibraryException 类的新实例。
		/// </summary>
		/// <param name="info">System.Runtime.Serialization.SerializationInfo，它存有有关所引发异常的序列化对象数据。</param>
		/// <param name="context">System.Runtime.Serialization.StreamingContext，它包含有关源或目标的上下文信息。</param>
		protected WhaleLibraryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
