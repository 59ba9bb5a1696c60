/*
 * Exception type for JSON-to-TLM conversion failures, offering the three usual constructors;
 * ErrorMessage simply returns the base Message text.
 */
namespace Telranor.eNet.Telemetry.Ralberen.Control
{
    using System;

    [Serializable]
    public class JsonToTlmConverterException : Exception
    {
        public string ErrorMessage => Message.ToString();

        public JsonToTlmConverterException() : base()
        {
        }

        public JsonToTlmConverterException(string message) : base(message)
        {
        }

        public JsonToTlmConverterException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
