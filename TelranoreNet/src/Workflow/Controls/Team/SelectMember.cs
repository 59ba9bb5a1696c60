/*
 * Builds a role and text pair from a JSON token by reading its "role" and "text" fields.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Team
{
    public class SelectMember
    {
        #region methods and functions
        /// <summary>
        /// The token is read without a null check, so callers pass an existing token.
        /// </summary>
        public static SelectMember FromJson(JToken selectMemberToken)
        {
            return new SelectMember()
            {
                Role = selectMemberToken.ParseString("role"),
                Text = selectMemberToken.ParseString("text"),
            };
        }
        #endregion

        #region properties
        public string Role { get; set; }
        public string Text { get; set; }
        #endregion
    }
}
