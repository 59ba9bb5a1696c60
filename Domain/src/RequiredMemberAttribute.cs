using System;

namespace Domain {
    /// <summary>
    /// Attribute tagging required fields
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RequiredMemberAttribute: Attribute {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredMemberAttribute"/> class.
        /// </summary>
        public RequiredMemberAttribute(){
        }
    }
}
