using System;
using System.Linq;

namespace Domain {
    /// <summary>
    /// Attribute tagging optional fields
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class OptionalMemberAttribute: Attribute {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionalMemberAttribute"/> class.
        /// </summary>
        public OptionalMemberAttribute() {
        }
    }
}
