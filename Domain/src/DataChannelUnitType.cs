/*
 * Maps numeric channel unit ids to a description and a short label, and sorts ids into ECG, IBP
 * and CO2 families. The id constants are used in three places: the static list of instances, the
 * lazily built Dictionary that GetDescription and GetShortName query, and the switch statements of
 * the ChannelIs and ChannelHasTraceRange predicates. The Dictionary is filled from the list on its
 * first read, so the list must be complete before any lookup. A new id needs a list entry to get
 * names. If it belongs to a family, it also needs a case in the matching predicates, because
 * nothing links the two.
 */
using System;
using System.Collections.Generic;
namespace Domain
{
    /// <summary>
    /// Catalog of channel unit types. Ids are not declared in numeric order, and some ids have no
    /// list entry, so lookups on those return null.
    /// </summary>
    public class DataChannelUnitType
    {
        /// <summary>
        /// Names of the properties to bind for value and display text.
        /// </summary>
        public const String ValueProperty = "Id";
        /// <summary>
        /// ValueProperty and DisplayProperty are plain string literals rather than nameof
        /// expressions, so renaming the Id or Description property leaves them stale and nothing at
        /// compile time catches the mismatch.
        /// </summary>
        public const String DisplayProperty = "Description";
        //Physio data unit type
        public const UInt16 IdPads = 1;
        /// <summary>
        /// Pads is listed with no short name, so its ShortName falls back to this description; the
        /// same holds for every two-argument entry.
        /// </summary>
        public const string IdPadsString = "Pads";

        /// <summary>
        /// Ids used in the predicates below are switch case labels, and C# rejects two constant
        /// case labels with the same value, so giving two ids in the same switch one value stops
        /// the class from compiling.
        /// </summary>
        public const UInt16 IdLeadI = 2;
        public const String IdLeadIString = "Lead I";
        public const UInt16 IdLeadII = 3;
        public const string IdLeadIIString = "Lead II";

        public const UInt16 IdLeadV = 8;
        public const String IdLeadVString = "Lead V";

        public const UInt16 IdLeadV1 = 9;
        public const String IdLeadV1String = "Lead V1";

        public const UInt16 IdLeadV2 = 10;
        public const String IdLeadV2String = "Lead V2";

        public const UInt16 IdLeadV3 = 11;
        public const String IdLeadV3String = "Lead V3";

        public const UInt16 IdLeadV4 = 12;
        public const String IdLeadV4String = "Lead V4";

        public const UInt16 IdLeadV5 = 13;
        public const String IdLeadV5String = "Lead V5";

        public const UInt16 IdLeadV6 = 14;
        public const String IdLeadV6String = "Lead V6";

        /// <summary>
        /// IdLeadIII is 4, filling the gap between Lead II and aVR although it is declared after
        /// V6; only the values matter, not the declaration order.
        /// </summary>
        public const UInt16 IdLeadIII = 4;
        public const String IdLeadIIIString = "Lead III";

        public const UInt16 IdAvr = 5;
        public const String IdAvrString = "aVR";

        public const UInt16 IdAvl = 6;
        public const String IdAvlString = "aVL";

        /// <summary>
        /// aVF has no string constant; its list entry passes "aVF" inline, which becomes both
        /// description and short name.
        /// </summary>
        public const UInt16 IdAvf = 7;

        public const UInt16 IdCo2WaveMmHg = 15;
        public const UInt16 IdSpo2Pleth = 16;
        public const UInt16 IdImpedanceRespiration = 17;
        public const UInt16 IdIbp1 = 18;
        public const UInt16 IdIbp2 = 19;
        public const UInt16 IdIbp3 = 20;
        /// <summary>
        /// Id 21 has no constant, and the numbering jumps from 22 to 30 and from 31 to 40; any id
        /// without a list entry yields null from the lookups.
        /// </summary>
        public const UInt16 IdFilteredECG = 22;

        public const UInt16 IdCprAcceleration = 30;
        public const UInt16 IdAutopulseLoad = 31;

        public const UInt16 IdCo2KpaNum = 40;

        public const UInt16 IdCo2PercentNum = 41;

        public const UInt16 IdNibpKpaNum = 42;

        public const UInt16 IdIbpKpaNum = 43;

        public const UInt16 IdSpmetPercent = 44;

        public const UInt16 IdSpcoPercent = 45;

        public const UInt16 IdSphbPercent = 46;

        public const UInt16 IdIbpWaveKpa = 47;

        public const UInt16 IdCo2WaveKpa = 48;

        public const UInt16 IdCo2WavePercent = 49;

        /// <summary>
        /// IdNibpMmhgNum has no list entry, so GetDescription(50) and GetShortName(50) return null,
        /// and it appears in none of the predicates.
        /// </summary>
        public const UInt16 IdNibpMmhgNum = 50;

        public const UInt16 IdCo2MmHgNum = 202;

        public const UInt16 IdSpo2PlethNum = 220;

        public const UInt16 IdTemperatureFNum = 250;

        public const UInt16 IdTemperatureCNum = 251;

        /// <summary>
        /// Not in the list, so GetDescription and GetShortName return null for it.
        /// </summary>
        public const UInt16 IdDirectMultiplier = 65535;

        // The channel ids under the names that the waveform classes use.
        public const UInt16 ChannelIdEcg = IdPads;
        /// <summary>
        /// Each alias is a compile-time constant equal to the id it names, so ChannelIdEcg is 1 and
        /// passes ChannelIsEcg; changing the underlying id changes the alias with it.
        /// </summary>
        public const UInt16 ChannelIdEcgHardFilter = IdFilteredECG;
        public const UInt16 ChannelIdImpedance = IdImpedanceRespiration;
        public const UInt16 ChannelIdIbp1 = IdIbp1;
        /// <summary>
        /// ChannelIdIbpCc resolves to IdIbpWaveKpa (47), not to one of the numbered IBP ids, and
        /// ChannelIdEtCo2Kpa and ChannelIdEtCo2Perc resolve to 48 and 49.
        /// </summary>
        public const UInt16 ChannelIdIbpCc = IdIbpWaveKpa;
        public const UInt16 ChannelIdSpO2 = IdSpo2Pleth;
        public const UInt16 ChannelIdEtCo2 = IdCo2WaveMmHg;
        public const UInt16 ChannelIdEtCo2Kpa = IdCo2WaveKpa;
        public const UInt16 ChannelIdEtCo2Perc = IdCo2WavePercent;

        /// <summary>
        /// Milliseconds per second: a sample's time is its index times TimeBase over the sample
        /// rate.
        /// </summary>
        public const int TimeBase = 1000;


        /// <summary>
        /// Each id may appear once; a duplicate would make the lazy Dictionary build throw on Add.
        /// </summary>
        public static DataChannelUnitType[] DataChannelUnitTypeList = new DataChannelUnitType[] {
                                                        new DataChannelUnitType(IdPads, IdPadsString),
                                                        new DataChannelUnitType(IdLeadI, IdLeadIString, "I"),
                                                        new DataChannelUnitType(IdLeadII, IdLeadIIString, "II"),
                                                        new DataChannelUnitType(IdLeadV, IdLeadVString, "V"),
                                                        new DataChannelUnitType(IdLeadV1, IdLeadV1String, "V1"),
                                                        new DataChannelUnitType(IdLeadV2, IdLeadV2String, "V2"),
                                                        new DataChannelUnitType(IdLeadV3, IdLeadV3String, "V3"),
                                                        new DataChannelUnitType(IdLeadV4, IdLeadV4String, "V4"),
                                                        new DataChannelUnitType(IdLeadV5, IdLeadV5String, "V5"),
                                                        new DataChannelUnitType(IdLeadV6, IdLeadV6String, "V6"),
                                                        new DataChannelUnitType(IdLeadIII, IdLeadIIIString, "III"),
                                                        new DataChannelUnitType(IdAvr, IdAvrString, "aVR"),
                                                        new DataChannelUnitType(IdAvl, IdAvlString, "aVL"),
                                                        new DataChannelUnitType(IdAvf, "aVF"),
                                                        new DataChannelUnitType(IdCo2WaveMmHg, "CO2, Capnography", "CO2"),
                                                        new DataChannelUnitType(IdSpo2Pleth, "SpO2, Pleth", "SpO2"),
                                                        new DataChannelUnitType(IdImpedanceRespiration, "Impedance Respiration", "Resp"),
                                                        new DataChannelUnitType(IdIbp1, "IBP 1", "P1"),
                                                        new DataChannelUnitType(IdIbp2, "IBP 2", "P2"),
                                                        new DataChannelUnitType(IdIbp3, "IBP 3", "P3"),
                                                        new DataChannelUnitType(IdFilteredECG, "Filtered ECG"),
                                                        new DataChannelUnitType(IdCprAcceleration, "CPR Acceleration"),
                                                        new DataChannelUnitType(IdAutopulseLoad, "Autopulse Load Signal"),
                                                        new DataChannelUnitType(IdCo2KpaNum, "CO2 kPa, Numerics"),
                                                        new DataChannelUnitType(IdCo2PercentNum, "CO2 %, Numerics"),
                                                        new DataChannelUnitType(IdNibpKpaNum, "NIBP kPa Numerics"),
                                                        new DataChannelUnitType(IdIbpKpaNum, "IBP kPa Numerics"),
                                                        new DataChannelUnitType(IdSpmetPercent, "SpMet %"),
                                                        new DataChannelUnitType(IdSpcoPercent, "SpCO %"),
                                                        new DataChannelUnitType(IdSphbPercent, "SpHb %"),
                                                        new DataChannelUnitType(IdIbpWaveKpa, "IBP Wave kPa"),
                                                        new DataChannelUnitType(IdCo2WaveKpa, "CO2 kPa, Capnography "),
                                                        new DataChannelUnitType(IdCo2WavePercent, "CO2 %, Capnography"),
                                                        new DataChannelUnitType(IdCo2MmHgNum, "CO2 mmHg, Numerics"),
                                                        new DataChannelUnitType(IdSpo2PlethNum, "SpO2, Pleth Numerics"),
                                                        new DataChannelUnitType(IdTemperatureFNum, "Temperature F, Numerics"),
                                                        new DataChannelUnitType(IdTemperatureCNum, "Temperature C, Numerics")
        };

        /// <summary>
        /// Id has a public setter; changing it on an entry after the Dictionary has been built
        /// leaves that entry stored under its old key.
        /// </summary>
        public UInt16 Id
        {
            get;
            set;
        }

        /// <summary>
        /// Description is what both ToString and GetDescription return; for two-argument entries
        /// ShortName holds the same string.
        /// </summary>
        public String Description
        {
            get;
            set;
        }

        public String ShortName
        {
            get;
            set;
        }


        /// <summary>
        /// Create a new instance of the DataChannelUnitType, whose short name is the same as the 
        /// description if no short name is provided.
        /// </summary>
        public DataChannelUnitType(UInt16 id, String description)
            : this(id, description, description)
        {
        }

        /// <summary>
        /// Create a new instance of the DataChannelUnitType
        /// </summary>
        /// <param name="id"></param>
        /// <param name="description"></param>
        /// <param name="shortName"></param>
        public DataChannelUnitType(UInt16 id, String description, String shortName)
        {
            this.Id = id;
            this.Description = description;
            this.ShortName = shortName;
        }

        /// <summary>
        /// Built lazily from the list on first use with no locking; later changes to the list are
        /// not seen once it exists.
        /// </summary>
        private static Dictionary<UInt16, DataChannelUnitType> sDataChannelUnitTypeDictionary = null;
        /// <summary>
        /// The getter hands out the shared instance itself, so a caller that adds or removes keys
        /// changes what GetDescription and GetShortName return for every later caller.
        /// </summary>
        public static Dictionary<UInt16, DataChannelUnitType> Dictionary
        {
            get
            {
                // After the first build the list is never read again, so reassigning
                // DataChannelUnitTypeList or adding entries later has no effect on lookups.
                if (sDataChannelUnitTypeDictionary == null)
                {
                    sDataChannelUnitTypeDictionary = new Dictionary<ushort, DataChannelUnitType>();
                    foreach (DataChannelUnitType dataChannelUnitType in DataChannelUnitTypeList)
                    {
                        // Add throws ArgumentException on a key already present, so a duplicate id
                        // surfaces on the first lookup instead of one entry silently replacing the
                        // other.
                        sDataChannelUnitTypeDictionary.Add(dataChannelUnitType.Id, dataChannelUnitType);
                    }
                }
                return (sDataChannelUnitTypeDictionary);
            }
        }


        /// <summary>
        /// Returns null for an id with no list entry rather than throwing.
        /// </summary>
        public static String GetDescription(UInt16 dcut)
        {
            // The first call to either lookup is the one that builds the Dictionary; for example
            // GetDescription(15) returns "CO2, Capnography" and GetDescription(65535) returns
            // null.
            if (Dictionary.ContainsKey(dcut))
                return (Dictionary[dcut].Description);
            return (null);
        }

        public static String GetShortName(UInt16 dcut)
        {
            // GetShortName(30) returns "CPR Acceleration" because that entry was built with two
            // arguments, while GetShortName(16) returns "SpO2".
            if (Dictionary.ContainsKey(dcut))
                return (Dictionary[dcut].ShortName);
            return (null);
        }


        public override string ToString()
        {
            // Returns the full Description, not ShortName, so a list shown through ToString
            // displays "Lead I" rather than "I".
            return (Description);
        }

        /// <summary>
        /// Pads and Filtered ECG count as ECG alongside the twelve leads.
        /// </summary>
        public static Boolean ChannelIsEcg(UInt16 channel)
        {
            // The result depends only on the id value, not on the list or Dictionary, so an ECG id
            // removed from the list still returns true here.
            Boolean ret = false;

            switch (channel)
            {
                case IdPads:
                case IdLeadI:
                case IdLeadII:
                case IdLeadIII:
                case IdLeadV:
                case IdLeadV1:
                case IdLeadV2:
                case IdLeadV3:
                case IdLeadV4:
                case IdLeadV5:
                case IdLeadV6:
                case IdAvr:
                case IdAvl:
                case IdAvf:
                // Besides Pads, Filtered ECG (22) is the only non-lead id counted as ECG; CPR,
                // impedance and SpO2 channels fall to default and return false.
                case IdFilteredECG:
                    ret = true;
                    break;
                default:
                    break;
            }

            return (ret);
        }

        /// <summary>
        /// Includes both kPa IBP channels as well as the three pressure lines.
        /// </summary>
        public static Boolean ChannelIsIbp(UInt16 channel)
        {
            // Like the other predicates this reads no table, so a new IBP id must be added as a
            // case here and also in ChannelHasTraceRange.
            Boolean ret = false;

            switch (channel)
            {
                case IdIbp1:
                case IdIbp2:
                case IdIbp3:
                // IdIbpKpaNum (43) is numeric and IdIbpWaveKpa (47) is a waveform; both count as
                // IBP, while the NIBP ids 42 and 50 do not.
                case IdIbpKpaNum:
                case IdIbpWaveKpa:
                    ret = true;
                    break;
                default:
                    break;
            }

            return (ret);
        }

        public static Boolean ChannelIsCo2(UInt16 channel)
        {
            Boolean ret = false;

            // CO2 in mmHg, kPa and percent is covered both as waveform (15, 48, 49) and as
            // numerics (40, 41, 202).
            switch (channel)
            {
                case IdCo2WaveMmHg:
                case IdCo2KpaNum:
                case IdCo2PercentNum:
                case IdCo2WaveKpa:
                case IdCo2WavePercent:
                case IdCo2MmHgNum:
                    ret = true;
                    break;
                default:
                    break;
            }

            return (ret);
        }



        /// <summary>
        /// Covers the CO2 and IBP channels, except IdIbpKpaNum's neighbours NIBP, which are
        /// excluded.
        /// </summary>
        public static Boolean ChannelHasTraceRange(UInt16 channel)
        {
            Boolean ret = false;

            // These cases are exactly the union of those in ChannelIsCo2 and ChannelIsIbp, so for
            // every shown id the result equals ChannelIsCo2(channel) || ChannelIsIbp(channel);
            // adding an id to one of those without adding it here breaks that equality.
            switch (channel)
            {
                case IdCo2WaveMmHg:
                case IdIbp1:
                case IdIbp2:
                case IdIbp3:
                case IdCo2KpaNum:
                case IdCo2PercentNum:
                case IdIbpKpaNum:
                case IdIbpWaveKpa:
                case IdCo2WaveKpa:
                case IdCo2WavePercent:
                case IdCo2MmHgNum:
                    ret = true;
                    break;
                // ECG leads, SpO2, temperature, NIBP and all other ids land here and return false;
                // for example ChannelHasTraceRange(42) is false while ChannelHasTraceRange(43) is
                // true.
                default:
                    break;
            }

            return (ret);
        }

    }
}
