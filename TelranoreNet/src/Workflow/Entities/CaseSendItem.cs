/*
 * Pairs a case with a list of its case events and an upload state, and gives each instance a
 * sequential id from a counter shared by all instances.
 */
using Telranor.eNet.Workflow.Database.Entities;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Entities
{
    public class CaseSendItem
    {
        #region "Private properties"

        private readonly int _id;
        private static int _nextId = 0;

        #endregion

        #region "Public properties"

        public UploadState State { get; set; }

        public Case Case { get; set; }

        public readonly List<CaseEvent> CaseEventQue;

        #endregion

        #region "Constructor"

        public CaseSendItem(Case caseItem)
        {
            // The counter is static and never reset, so ids keep increasing across all
            // CaseSendItem instances.
            _id = _nextId++;
            Case = caseItem;
            CaseEventQue = new List<CaseEvent>();
        }

        #endregion
    }
}
