/*
 * An error raised on the application server and carried to the client, with the server's own
 * stack trace.
 */
using System;
using System.Runtime.Serialization;

namespace lib.exception
{
    /// <summary>
    /// Carries another exception's message and its full ToString text, with type, message and stack
    /// trace. The constructor records that text, GetObjectData writes it under "serverStackTrace"
    /// and the protected constructor reads it back. This way getServerExceptionStackTrace still
    /// returns the first side's trace after the exception has been serialized and rebuilt.
    /// </summary>
    [Serializable]
    public class ServerException : Exception
    {
        private string serverStackTrace;

        public ServerException(Exception a_exception) : base(a_exception.Message)
        {
            serverStackTrace = a_exception.ToString();
        }

        protected ServerException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            serverStackTrace = a_info.GetString("serverStackTrace");
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("serverStackTrace", serverStackTrace);
        }

        public string getServerExceptionStackTrace()
        {
            return serverStackTrace;
        }
    }
}
