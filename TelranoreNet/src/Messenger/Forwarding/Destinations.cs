/*
 * Sorts a list of forwarding targets into four buckets: device aliases, device names, device ids
 * and facility names. It does this by looking for a suffix marker inside each entry. Both parsing
 * constructors send every entry through ParseDestination, which places it in exactly one bucket.
 * ToString then prints the four buckets as labelled, comma-separated lines.
 */
using System;
using System.Collections.Generic;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger.Forwarding
{
    public class Destinations
    {
        private List<string> _deviceAliases = new List<string>();
        private List<string> _deviceNames = new List<string>();
        private List<int> _deviceIds = new List<int>();
        private List<string> _facilityNames = new List<string>();

        /// <summary>
        /// These properties return the backing lists themselves, so anything a caller adds or
        /// removes shows up in ToString.
        /// </summary>
        public List<string> DeviceAliases => this._deviceAliases;
        public List<string> DeviceNames => this._deviceNames;
        public List<int> DeviceIds => this._deviceIds;
        public List<string> FacilityNames => this._facilityNames;

        private const string NAME_SUFFIX = "#name";
        private const string ID_SUFFIX = "#id";
        private const string FACILITY_SUFFIX = "#group";
        
        public Destinations()
        {
        }
        
        public Destinations(string destinationString)
        {
            char[] splitToken = { ',', ';' };
            // Commas and semicolons both separate entries, and empty pieces such as the one
            // between ";;" are dropped, so "ICU#group; 12#id" yields two entries.
            string[] destinations = destinationString.Split(splitToken, StringSplitOptions.RemoveEmptyEntries);
            foreach (var destination in destinations)
            {
                ParseDestination(destination);
            }
        }
        
        public Destinations(List<string> destinations)
        {
            foreach (var destination in destinations)
            {
                ParseDestination(destination);
            }
        }
        
        private void ParseDestination(string destination)
        {
            // Null or empty entries, which the list constructor can pass through, are skipped.
            if (string.IsNullOrEmpty(destination))
                return;
            
            //facility group
            if (destination.Contains(FACILITY_SUFFIX))
            {
                // The suffix may appear anywhere, and every occurrence is removed before trimming,
                // so " ICU#group" becomes "ICU". Because the checks run in this order, an entry
                // containing both "#group" and "#name" is treated as a facility.
                this._facilityNames.Add(destination.Replace(FACILITY_SUFFIX, "").Trim());
                return;
            }
            
            //device name
            if (destination.Contains(NAME_SUFFIX))
            {
                this._deviceNames.Add(destination.Replace(NAME_SUFFIX, "").Trim());
                return;
            }
            
            //device id
            if (destination.Contains(ID_SUFFIX))
            {
                string deviceIdStr = destination.Replace(ID_SUFFIX, "").Trim();
                // For example, "12#id" strips to "12" and is added to the id list as the number
                // 12.
                this._deviceIds.Add(Conversion.StringToInt(deviceIdStr, 0));
                return;
            }
            
            //device alias
            this._deviceAliases.Add(destination.Trim());
        }

        public override string ToString()
        {
            string aliases = "";
            string names = "";
            string ids = "";
            string facilities = "";

            foreach (var alias in this.DeviceAliases)
            {
                aliases += $"{alias}, ";
            }
            // Trimming removes the trailing ", " left by the loop: ["A","B"] builds "A, B, " and
            // ends as "A, B", while an empty list stays "".
            aliases = aliases.TrimEnd(',', ' ');
            
            foreach (var name in this.DeviceNames)
            {
                names += $"{name}, ";
            }
            names = names.TrimEnd(',', ' ');
            
            foreach (var id in this.DeviceIds)
            {
                ids += $"{id}, ";
            }
            ids = ids.TrimEnd(',', ' ');
            
            foreach (var facility in this.FacilityNames)
            {
                facilities += $"{facility}, ";
            }
            facilities = facilities.TrimEnd(',', ' ');
            
            // Lines after the first start with a tab, so the result reads as an indented block
            // when logged.
            return $"Destination Aliases: {aliases}\n\tDestination Names: {names}\n\tDestination Ids: {ids}\n\tFacilities: {facilities}";
        }
    }
}
