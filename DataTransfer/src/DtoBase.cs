/*
 * Helpers shared by every DTO for turning raw record values into display text. It looks up tags
 * and titles in a tag-to-title dictionary that the caller supplies, and it maps numeric codes to
 * labels. Some code mappings are written out here, and the others are passed to Domain's
 * Definitions and SourceLabel. No state is kept apart from the file descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;

namespace DataTransfer
{
    public abstract class DtoBase
    {
        public TdpFileDescriptor FileDescriptor { get; set; }
        public string Name
        {
            get { return this.GetType().Name; }
        }
        public virtual string DisplayName
        {
            get 
            {
                // Drops the last three characters of the runtime type name, so a type named
                // SystemLogDto displays as "SystemLog". A type name shorter than three characters
                // would make Substring throw.
                return this.Name.Substring(0, this.Name.Length - 3);
            }
        }
        public virtual string GetTitleForTag(Dictionary<string, string> tagTitleDictionary, string tag)
        {
            string hitTitle = null;
            // The null check comes first because Dictionary.ContainsKey throws on a null key. A
            // null or unknown tag yields null, and derived classes treat null as "try the next
            // table".
            if (tag != null && tagTitleDictionary.ContainsKey(tag))
            {
                hitTitle = tagTitleDictionary[tag];
            }
            return hitTitle;
        }
        public virtual string GetTagForTitle(Dictionary<string, string> tagTitleDictionary, string title)
        {
            string hitTag = null;
            // An empty dictionary returns null without running the query.
            if (tagTitleDictionary.Count > 0)
            {
                var matchingTitles = from a in tagTitleDictionary
                                     where (a.Value == title)
                                     select a;
                // Several tags can share one title. SystemLogDto maps Major, Minor, Rev and Bld
                // all to "Software Version Number". In that case the key returned is whichever one
                // the dictionary enumerates first.
                hitTag = (matchingTitles.Count() > 0) ? matchingTitles.First().Key : null;
            }
            return hitTag;
        }

        public string YesNo(uint yesNo)
        {
            // Any nonzero value counts as "Yes", so both 1 and 7 give "Yes".
            return (yesNo == 0) ? "No" : "Yes";
        }
        public string YesNo(bool yesNo)
        {
            return (yesNo == false) ? "No" : "Yes";
        }

        public string DisplayUnits(UInt16 displayUnits)
        {
            return Definitions.DisplayUnits(displayUnits);
        }
        public string DisplayCompression(UInt16 compression)
        {
            // Codes outside 0 to 2 fall through to "Unknown".
            string displayString = "Unknown";
            switch (compression)
            {
                case 0: displayString = "No compression"; break;
                case 1: displayString = "Amplitude difference compression"; break;
                case 2: displayString = "10-bit Amplitude difference compression"; break;
            }
            return displayString;
        }
        public string IbpSourceLabel(Int16 sourceLabel, string noneLabel)
        {
            return Domain.SourceLabel.IbpSourceLabel(sourceLabel, noneLabel);
        }
        public string RespSourceLabel(Int16 sourceLabel)
        {
            return Domain.SourceLabel.RespSourceLabel(sourceLabel);
        }
        public string HeartRateSourceLabel(Int16 sourceLabel)
        {
            return Domain.SourceLabel.HeartRateSourceLabel(sourceLabel);
        }
        public string TemperatureSourceLabel(Int16 sourceLabel, string noneLabel)
        {
            return Domain.SourceLabel.TemperatureSourceLabel(sourceLabel, noneLabel);
        }
        public string DisplayEcgLeadLabels(byte ecgLeadLabels)
        {
            string displayString = "Unknown";
            switch (ecgLeadLabels)
            {
                case 1: displayString = "AAMI"; break;
                case 2: displayString = "IEC"; break;
            }
            return displayString;
        }
        public string DisplayNotchSetting(byte notchSetting)
        {
            string displayString = "Unknown";
            switch (notchSetting)
            {
                // The case values are hex for the decimal frequencies in the labels: 0x3c is 60
                // and 0x32 is 50.
                case 0x00: displayString = "Notch off"; break;
                case 0x3c: displayString = "60Hz notch"; break;
                case 0x32: displayString = "50Hz notch"; break;
            }
            return displayString;
        }
        public string DataFlags(byte dataFlags)
        {
            // Unlike the other code helpers, an unmatched flag gives an empty string rather than
            // "Unknown".
            string displayString = "";
            switch (dataFlags)
            {
                case 0: displayString = "Valid"; break;
                case 1: displayString = "Invalid"; break;
                case 2: displayString = "Under Range"; break;
                case 3: displayString = "Over Range"; break;
            }
            return displayString;
        }

    }
}
