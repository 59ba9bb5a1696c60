/*
 * Converts case status ids to names and back using the DictionaryEnum helpers. Unknown names and
 * unknown ids both fall back to Undefined.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Enums
{
	public class CaseStatus : DictionaryEnum
	{
        private static readonly Dictionary<CaseStatusId, string> _idToNames = new Dictionary<CaseStatusId, string>
        {
            { CaseStatusId.Undefined, "Undefined" },
            { CaseStatusId.Opened,    "Opened" },
            { CaseStatusId.Started,   "Started" },
            { CaseStatusId.Closed,    "Closed" }
        };

        #region "Static utilities methods"

        public static CaseStatusId NameToId(string name)
        {
            // Matching ignores case, so "closed" and "Closed" both give Closed.
            return NameToId(_idToNames, name, CaseStatusId.Undefined);
        }

        public static string IdToName(CaseStatusId caseStatusId)
        {
            return IdToName(_idToNames, caseStatusId, CaseStatusId.Undefined);
        }
        #endregion
    }
}
