/*
 * Custom exception that carries a message and an optional underlying cause, with ErrorMessage
 * re-exposing the base Message.
 */
using System;

/* Please follow below for reference:
 *          https://msdn.microsoft.com/en-us/library/87cdya3t(v=vs.100).aspx
 *          use this as reference for serialized    */

namespace Telranor.Telemetry.Ralberen
{
    [Serializable()]
    public class JsonToTlmConverterException : Exception
    {
        /// <summary>
        /// With the parameterless constructor, Message falls back to the runtime's default text, so
        /// this still returns a non-null string.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return Message.ToString();
            }
        }
        public JsonToTlmConverterException()
        { }

        public JsonToTlmConverterException(string message)
            : base(message) { }

        /// <summary>
        /// Wraps the original failure so its details stay reachable through InnerException.
        /// </summary>
        public JsonToTlmConverterException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
