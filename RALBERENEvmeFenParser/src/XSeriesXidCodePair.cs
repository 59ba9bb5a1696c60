using System;
using RALBEREN.EvmeFen.Resource;


namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Used to store the code and matching message from the xseries xml message
    /// </summary>
    public class XSeriesXidCodePair
    {
        /// <summary>
        /// Constructor of XSeriesXidCodePair.
        /// </summary>
        public XSeriesXidCodePair()
        {
        }

        /// <summary>
        /// Code and Message are compared together in Equals and hashed together in GetHashCode, so
        /// a pair whose code or message changes after it is placed in a hash set or dictionary will
        /// no longer be found there.
        /// </summary>
        private int code;

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        public int Code
        {
            get { return code; }
            // The setter is internal so only this assembly can fill a pair; callers outside it can
            // read the values but cannot change them.
            internal set { code = value; }
        }

        private string message;

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message
        {
            get { return message; }
            internal set { message = value; }
        }


        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any object that is not an XSeriesXidCodePair, null included, compares unequal
            // instead of throwing.
            XSeriesXidCodePair xidCodePair = obj as XSeriesXidCodePair;
            if (xidCodePair == null)
                return false;

            return Equals(xidCodePair);
        }


        /// <summary>
        /// Determines whether the specified pair has the same code and message.
        /// </summary>
        protected bool Equals(XSeriesXidCodePair other)
        {
            // string.Equals treats two null messages as equal, which keeps this consistent with
            // the zero hash used for a null message.
            return Code == other.Code && string.Equals(Message, other.Message);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The code is scaled by 397 before the message hash is mixed in, so pairs that swap
            // similar codes and messages are less likely to collide; an overflow simply wraps,
            // since the project does not enable checked arithmetic here.
            return Code*397 ^ (Message != null ? Message.GetHashCode() : 0);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The format string is looked up through R.S and must keep three placeholders in the
            // order code, newline, message.
            return String.Format(R.S("Arg1{0}Arg2{1}Arg3{2}"), Code, Environment.NewLine, Message);
        }
    }
}
