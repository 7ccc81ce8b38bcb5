/*
 * Declares an exception type for the program's own errors; every constructor passes its arguments
 * unchanged to the matching constructor of Exception.
 */
using System;

namespace WhaleWatcher
{
    [Serializable]
    public class WhaleWatcherException:Exception
    {
        public WhaleWatcherException()
        {
        }

        public WhaleWatcherException(string message)
            : base(message)
        {
        }

        public WhaleWatcherException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization of a Serializable exception calls this constructor to rebuild it from
        /// stored data; being protected, subclasses can chain to it.
        /// </summary>
        protected WhaleWatcherException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
