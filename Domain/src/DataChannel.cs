/*
 * Describes one data channel of a record: its unit type, scalar, scalar kind and sample data type,
 * with the owning record kept in Container. Two properties turn the scalar kind code and the data
 * type code into display text.
 */
using System;

namespace Domain
{
    public class DataChannel : DomainBase
    {
        public const byte ScalarTypeNanovoltsPerUnit = 1;
        public const byte ScalarTypeMultiplier = 2;

        [RequiredMember]
        public UInt16 DataChannelUnitType { get; set; }
        [RequiredMember]
        public UInt32 Scalar { get; set; }
        [RequiredMember]
        public byte ScalarType { get; set; }
        [RequiredMember]
        public byte DataType { get; set; }

        public DataChannel( DomainDataRecord container ) 
        {
            Container = container;
        }

        /// <summary>
        /// Chains to the single-argument constructor so Container is set before the four fields are
        /// assigned.
        /// </summary>
        public DataChannel( DomainDataRecord container, UInt16 dataChannelUnitType, UInt32 scalar, byte scalarType, byte dataType ) : this( container )
        {
            this.DataChannelUnitType = dataChannelUnitType;
            this.Scalar = scalar;
            this.ScalarType = scalarType;
            this.DataType = dataType;
        }

        public string ScalarTypeString {
            get
            {
                string result = "";
                // Codes other than ScalarTypeNanovoltsPerUnit (1) and ScalarTypeMultiplier (2)
                // yield an empty string.
                switch ( ScalarType )
                {
                    case ScalarTypeNanovoltsPerUnit: result = "Nanovolts per stored unit"; break;
                    case ScalarTypeMultiplier: result = "Multiplier"; break;
                }
                return result;
            }
        }

        public string DataTypeString
        {
            get {
                string result = "";
                // Codes 1 to 6 cover signed and unsigned 16, 24 and 32 bit samples; 0 or anything
                // above 6 gives an empty string.
                switch ( DataType )
                {
                    case 1: result = "16 bit signed"; break;
                    case 2: result = "16 bit unsigned"; break;
                    case 3: result = "24 bit signed"; break;
                    case 4: result = "24 bit unsigned"; break;
                    case 5: result = "32 bit signed"; break;
                    case 6: result = "32 bit unsigned"; break;
                }
                return result;
            }
        }

    }
}
