/*
 * Exception thrown by UsiEngine when calls arrive in the wrong order, such as StartThink while
 * thinking or EndThink with no think running.
 */
using System;

namespace WhaleLibrary.Usi
{
	[Serializable]
	public class UsiEngineException :
	   System.Exception
	{
		public UsiEngineException() { }
		public UsiEngineException(string message) : base(message) { }
		public UsiEngineException(string message, System.Exception innerException)
			: base(message, innerException) { }
		/// <summary>
		/// Serialization constructor used to restore an instance from stored data.
		/// </summary>
		protected UsiEngineException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
