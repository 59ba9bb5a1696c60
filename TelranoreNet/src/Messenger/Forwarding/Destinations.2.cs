/*
 * Parses a destination list into four lists: plain device aliases, device names marked "#name",
 * numeric device ids marked "#id", and facility names marked "#group". Both parsing constructors
 * pass each entry to ParseDestination, which removes the marker, trims the rest and appends it to
 * one list. The parameterless constructor leaves every list empty. The exposed properties return
 * the same list instances the parser fills, so callers adding to them change this object. ToString
 * renders each list as a comma-separated line for logging.
 */
using System.Collections.Generic;
using System.Linq;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Messenger.Forwarding
{
    public class Destinations
    {
        private const string NAME_SUFFIX = "#name";
        private const string ID_SUFFIX = "#id";
        private const string FACILITY_SUFFIX = "#group";

        /// <summary>
        /// Each list keeps entries in input order and keeps duplicates.
        /// </summary>
        private List<string> _deviceAliases = new List<string>();
        private List<string> _deviceNames = new List<string>();
        private List<int> _deviceIds = new List<int>();
        private List<string> _facilityNames = new List<string>();

        public List<string> DeviceAliases => _deviceAliases;
        public List<string> DeviceNames => _deviceNames;
        public List<int> DeviceIds => _deviceIds;
        public List<string> FacilityNames => _facilityNames;

        public Destinations()
        {
            
        }

        public Destinations(string destinationString)
        {
            // Both ',' and ';' separate entries and empty pieces are dropped, so "a,,b;" yields
            // "a" and "b".
            var split = destinationString.Split(new[] {',', ';'}, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (var destination in split)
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

        /// <summary>
        /// Markers are tested in a fixed order and the first match wins, so "ops#group#name" goes
        /// to facilities as "ops#name". Only the matched marker is removed, wherever it occurs in
        /// the entry. Entries with no marker become aliases, and null or empty entries are skipped.
        /// </summary>
        private void ParseDestination(string destination)
        {
            if (string.IsNullOrEmpty(destination))
            {
                return;
            }

            if (destination.Contains(FACILITY_SUFFIX))
            {
                _facilityNames.Add(destination.Replace(FACILITY_SUFFIX, "").Trim());
                return;
            }
            
            if (destination.Contains(NAME_SUFFIX))
            {
                _deviceNames.Add(destination.Replace(NAME_SUFFIX, "").Trim());
                return;
            }

            if (destination.Contains(ID_SUFFIX))
            {
                // The text before conversion is the entry without its marker, trimmed; for
                // example, "12#id" becomes "12".
                var id = destination.Replace(ID_SUFFIX, "").Trim();
                _deviceIds.Add(id.StringToInt());
                return;
            }

            _deviceAliases.Add(destination.Trim());
        }

        public override string ToString()
        {
            var aliases = "";
            var names = "";
            var ids = "";
            var facilities = "";

            foreach (var alias in DeviceAliases)
            {
                aliases += alias + ", ";
            }
            // Items are joined with ", " and the trailing separator is trimmed, so ["a","b"] gives
            // "a, b" and an empty list gives an empty string. Trailing commas or spaces belonging
            // to the last item are trimmed as well.
            aliases = aliases.TrimEnd(new[] {',', ' '});

            foreach (var name in DeviceNames)
            {
                names += name + ", ";
            }
            names = names.TrimEnd(new[] {',', ' '});

            foreach (var id in DeviceIds)
            {
                ids += id + ", ";
            }
            ids = ids.TrimEnd(new[] {',', ' '});

            foreach (var facility in FacilityNames)
            {
                facilities += facility + ", ";
            }
            facilities = facilities.TrimEnd(new[] {',', ' '});

            return
                $"Destination Aliases: {aliases}\n\tDestination Names: {names}\n\tDestination Ids: {ids}\n\tFacilities: {facilities}";
        }
    }
}
