/*
 * An error of the application, named by a message key and its parameters, shown to a user in
 * that user's language through Library.msg.
 */
using System;
using System.Runtime.Serialization;

using lib.util;

namespace lib.exception
{
    [Serializable]
    public class AppException : Exception
    {
        public string key;
        public string[] parameters;

        public AppException(string a_key, string[] a_params) : base(a_key)
        {
            key = a_key;
            parameters = a_params;
        }

        protected AppException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            key = a_info.GetString("key");
            parameters = (string[])a_info.GetValue("parameters", typeof(string[]));
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("key", key);
            a_info.AddValue("parameters", parameters);
        }

        public string getLocalizedExceptionMessage(string a_lang)
        {
            return Library.msg(a_lang, key, parameters);
        }
    }
}
