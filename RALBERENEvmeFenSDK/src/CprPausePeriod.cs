/*
 * Holds one CPR pause as a time period inherited from TimePeriod, with a reason, a cause, a
 * free-text alternative for each and an annotation, all stored as plain read/write fields with no
 * checks. ToString renders the pause by putting its reason's lowercased description into a
 * localized format string.
 */
using System;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    public class CprPausePeriod : TimePeriod, ICprPausePeriod
    {
        private CprPauseReason _reason;
        private string         _otherReason;
        private string         _annotation;
        private CprPauseCause  _cause;
        private string         _otherCause;

        public CprPausePeriod()
        {
        }

        public CprPauseReason Reason
        {
            get => _reason;
            set => _reason = value;
        }

        public string OtherReason
        {
            get => _otherReason;
            set => _otherReason = value;
        }

        public string Annotation
        {
            get => _annotation;
            set => _annotation = value;
        }

        public CprPauseCause Cause
        {
            get => _cause;
            set => _cause = value;
        }

        public string OtherCause
        {
            get => _otherCause;
            set => _otherCause = value;
        }

        public override string ToString()
        {
            // Only Reason's description is used here, so OtherReason, Cause, OtherCause and
            // Annotation never appear in this text.
            return string.Format(Resource.Resources.CprPause, Reason.Description().ToLower());
        }
    }
}
