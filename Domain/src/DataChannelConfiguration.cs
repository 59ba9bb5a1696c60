/*
 * Maps data channels by their DataChannelUnitType and keeps DataChannelUnitCount beside the map.
 * The count is set from the array length on construction and is incremented only when Update adds
 * a new key. Update merges another configuration into this one in place.
 */
using System.Collections.Generic;
using System;

namespace Domain
{
    public class DataChannelConfiguration : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 1;

        [RequiredMember]
        public Dictionary<UInt16, DataChannel> DataChannels = new Dictionary<ushort, DataChannel>();

        public UInt16 DataChannelUnitCount
        {
            get;
            set;
        }

        public UInt16 Padding
        {
            get;
            set;
        }

        public DataChannelConfiguration()
        {
        }

        public DataChannelConfiguration(DataChannel[] dataChannels)
            : this()
        {
            foreach (DataChannel channel in dataChannels)
            {
                // Dictionary.Add throws ArgumentException if two channels share a unit type, so
                // the array must not contain duplicate types.
                DataChannels.Add(channel.DataChannelUnitType, channel);
            }
            this.DataChannelUnitCount = (UInt16)dataChannels.Length;
        }


        public void Update(DataChannelConfiguration config)
        {
            foreach (UInt16 key in config.DataChannels.Keys)
            {
                if (this.DataChannels.ContainsKey(key))
                {
                    // Example: this holds keys 1 and 2 and config holds 2 and 3; key 2 is
                    // replaced, key 3 is added, and the count goes from 2 to 3.
                    this.DataChannels[key] = config.DataChannels[key];
                }
                else
                {
                    this.DataChannels.Add(key, config.DataChannels[key]);
                    this.DataChannelUnitCount++;
                }
            }
            return;
        }
    }
}
