/*
 * Turns a user search string into terms and tests texts against them: a text matches only if it
 * contains every term. Braces around the whole string set SearchDeviceTypeOnly, and quotes make
 * the inner text one case-sensitive phrase. Any other string is split on spaces into lower-case
 * terms that are matched without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranor.eNet
{
    class Searcher
    {
        List<string> _searchTerms = new List<string>();
        bool _caseSensitive = false;

        public bool SearchDeviceTypeOnly { get; set; }

        public bool Matches(string text)
        {
            if (text == null)
            {
                return false;
            }

            // With no terms, for example after an empty or all-space search string, every non-null
            // text matches.
            if (_searchTerms.Count == 0)
            {
                return true;
            }

            if (!_caseSensitive)
            {
                text = text.ToLower();
            }

            foreach (string searchTerm in _searchTerms)
            {
                if (_caseSensitive)
                {
                    if (!text.Contains(searchTerm))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!text.Contains(searchTerm.ToLower()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void SetSearchString(string searchString)
        {
            _searchTerms.Clear();
            _caseSensitive = false;

            SearchDeviceTypeOnly = false;
            if (searchString.StartsWith("{") && searchString.EndsWith("}"))
            {
                // Trim strips all leading and trailing braces, so "{cam}" becomes "cam", and the
                // quote check below then runs on that inner text.
                searchString = searchString.Trim(new char[] { '{', '}' });
                SearchDeviceTypeOnly = true;
            }
            else
            {
                SearchDeviceTypeOnly = false;
            }

            if (searchString.StartsWith("\"") && searchString.EndsWith("\""))
            {
                _searchTerms.Add(searchString.Trim(new char[] { '\"' }));
                _caseSensitive = true;
                return;
            }

            // Example: "Front  cam" gives the terms "front" and "cam"; RemoveEmptyEntries drops
            // the empty piece between the two spaces.
            string[] searchTerms = searchString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string searchTerm in searchTerms)
            {
                _searchTerms.Add(searchTerm.ToLower());
            }
            _caseSensitive = false;
        }
    }
}
