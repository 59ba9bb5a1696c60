/*
 * Decides whether a SIP address may pass by matching it against a list of wildcard patterns. The
 * constructor flag sets whether the list works as an allow list or a block list. A null or empty
 * list lets every address pass.
 */
using NLog;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Messenger
{
    public class SipAddressChecker
    {
        //======================================================================
        private readonly List<string> _whiteList;
        private readonly bool _isWhiteListMode;

        //======================================================================
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        //======================================================================
        public SipAddressChecker(List<string> whiteList, bool isWhiteListMode)
        {
            _whiteList = whiteList;
            _isWhiteListMode = isWhiteListMode;
        }

        //======================================================================
        public bool Check(string sipAddress)
        {
            // Null or 0 length whiteList means allow everything...
            if (_whiteList == null || _whiteList.Count == 0)
                return true;

            // Check for the match
            if (_isWhiteListMode)
                return IsListMatch(sipAddress);
            else
                return !IsListMatch(sipAddress);
        }

        //======================================================================
        private bool IsListMatch(string sipAddress)
        {
            try
            {
                foreach (string item in _whiteList)
                {
                    // Each entry is trimmed and turned into an anchored regex, and matching
                    // ignores case and stops at the first hit.
                    var regex = WildCardToRegular(item.Trim());
                    if (Regex.IsMatch(sipAddress, regex, RegexOptions.IgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null address or a null entry, is logged and
                // ends the scan with false, which Check turns into true in block list mode.
                _logger.Error(ex, "Error comparing sipAddress (" + sipAddress + ") to white or black list!");
            }

            return false;
        }

        //======================================================================
        private static string WildCardToRegular(string text)
        {
            // Only * and ? act as wildcards, because Regex.Escape first turns them into \* and \?.
            // For example, "100?@*" becomes "^100.@.*$".
            return "^" + Regex.Escape(text).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

    }
}
