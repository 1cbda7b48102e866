using System;
using System.Runtime.Serialization;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Thrown by MonitorClient when the synchronization report cannot be sent.
    /// </summary>
    [Serializable]
    public class MonitorException : Exception
    {
        public MonitorException() { }
        public MonitorException(string message) : base(message) { }
        public MonitorException(string message, Exception inner) : base(message, inner) { }
        protected MonitorException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
