/*
 * Server error details with formatting helpers; ToString joins the message-with-code text and the
 * exception text.
 */
using System;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class Error
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string InnerException { get; set; }

        public string GetMessage()
        {
            // Message "Timeout" with Code 5 gives "Timeout (GD-5)".
            return String.Format("{0} (GD-{1})", Message, Code);
        }

        public string GetException()
        {
            // Null parts become empty text, so with both null this returns " ()".
            return Exception + " (" + InnerException + ")";
        }

        public override string ToString()
        {
            return GetMessage() + ". " + GetException();
        }
    }
}
