using System;
using System.Runtime.Serialization;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// A 'ParserException' object is returned to the client when an intentially handled exception is thrown.
    /// Its HResult combines 0x80040000 with the exception code.
    /// </summary>
    [Serializable]
    public class ParserException : ApplicationException
    {
        ExceptionCode _exceptionCode;

        protected ParserException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Creates an instance of parser exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="exceptionCode">The exception code.</param>
        public ParserException(string message, ExceptionCode exceptionCode) 
            : base(message)
        {
            // The low 16 bits carry the code; e.g. code 5 gives 0x80040005. A code above 0x7FFF
            // casts to a negative short and sign-extension sets the high bits too.
            HResult = unchecked((int)0x80040000) | (short)exceptionCode;
            _SetupExceptionTraits(exceptionCode);
        }

        /// <summary>
        /// Creates an instance of parser exception with the General code.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ParserException(string message)
            : this(message, ExceptionCode.General)
        {
        }

        /// <summary>
        /// Fills in the exception object with an inner exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="inner">The inner exception.</param>
        public ParserException(string message, Exception inner) : base(message, inner)
        {
            // This overload leaves HResult at the base value and reports the code as General.
            _SetupExceptionTraits(ExceptionCode.General);
        }

        /// <summary>
        /// Gets the exception code.
        /// </summary>
        /// <value>The exception code.</value>
        public ExceptionCode Number => _exceptionCode;

        /// <summary>
        /// Sets up the exception traits.
        /// </summary>
        /// <param name="exceptionCode">The exception code.</param>
        void _SetupExceptionTraits(ExceptionCode exceptionCode)
        {
            _exceptionCode = exceptionCode;
        }
    }
}
