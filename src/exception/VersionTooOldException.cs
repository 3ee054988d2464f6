/*
 * Thrown by Library.checkVersion when a client assembly's version does not match the server's.
 */
using System;
using System.Runtime.Serialization;

namespace lib.exception
{
    [Serializable]
    public class VersionTooOldException : Exception
    {
        public VersionTooOldException(string a_assembly, string a_server_version, string a_client_version)
            : base("Version of " + a_assembly + " is " + a_client_version + ", server requires " + a_server_version)
        {
        }

        protected VersionTooOldException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
        }
    }
}
