using System;

namespace ZusiOSBridge
{
    /// <summary>
    /// Thrown by ConnectionState when a request is shorter than its fields.
    /// </summary>
    public class InsufficientDataException : Exception
    {
        public InsufficientDataException()
        {
        }

        public InsufficientDataException(string message)
            : base(message)
        {
        }
    }
}
