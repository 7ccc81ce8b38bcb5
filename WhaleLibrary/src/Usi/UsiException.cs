/*
 * Exception thrown by UsiEngine's transition check when the requested USI state cannot be reached
 * from the current one.
 */
using System;

namespace WhaleLibrary.Usi
{
	[Serializable]
	public class UsiException :
	   System.Exception
	{
		public UsiException() { }
		public UsiException(string message) : base(message) { }
		public UsiException(string message, System.Exception innerException)
			: base(message, innerException) { }
		/// <summary>
		/// Restores an instance from serialized data, matching the Serializable attribute.
		/// </summary>
		protected UsiException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	} //end of class UsiException : System.Exception
}
