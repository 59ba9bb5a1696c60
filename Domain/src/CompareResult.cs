using System;

namespace Domain {
    /// <summary>
    /// Object that represents a  result of a comparison of two objects
    /// </summary>
    public class CompareResult {
        /// <summary>
        /// Gets or sets the title of this comparison field
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the field name
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets whether the field is required
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Gets or sets the viewer object field value
        /// </summary>
        public string Value1 { get; set; }

        /// <summary>
        /// Gets or sets the comparison object field value
        /// </summary>
        public string Value2 { get; set; }

        /// <summary>
        /// Gets or sets whether the values are equal
        /// </summary>
        public bool AreEqual { get; set; }

        /// <summary>
        /// Gets or sets comparison comments (explanation of why results occurred)
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareResult"/> class.
        /// </summary>
        /// <param name="name">Field name</param>
        /// <param name="required">Whether the field is required</param>
        public CompareResult(string name, bool required) {
            // AreEqual defaults to false until CompareValues sets it, and Title stays null unless
            // a dictionary or enumerable compare assigns one.
            this.FieldName = name;
            this.Required = required;
        }
    }
}
