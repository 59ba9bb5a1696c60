using System;

namespace Domain {
    /// <summary>
    /// A partition table record.
    /// </summary>
    public class PartitionDescriptor {
        /// <summary>
        /// The constant for an empty partition's first record
        /// </summary>
        public const uint EmptyPartitionFlag = 0xFFFFFFFF;

        /// <summary>
        /// Gets or sets the partition number
        /// </summary>
        public int PartitionNumber { get; set; }

        /// <summary>
        /// Gets or sets the partition name
        /// </summary>
        public string PartitionName { get; set; }

        /// <summary>
        /// Gets or sets the partition table starting position
        /// </summary>
        public UInt32 PartitionStart { get; set; }

        /// <summary>
        /// Gets or sets the partition table ending position
        /// </summary>
        public UInt32 PartitionEnd { get; set; }

        /// <summary>
        /// Gets or sets the partition's first record pointer (file offset)
        /// </summary>
        public UInt32 FirstRecordOrOffset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the partition is a circular partition
        /// </summary>
        public bool IsCircular { get; set; }

        /// <summary>
        /// Gets or sets a value whether the partition is currently corrupt
        /// </summary>
        public bool IsCorrupt { get; set; }

        /// <summary>
        /// Initializes a new instance of the PartitionDescriptor class
        /// </summary>
        /// <param name="name">Partition name</param>
        /// <param name="isCircular">Whether the partition is circular</param>
        public PartitionDescriptor(string name, bool isCircular) {
            // -1 marks a descriptor not yet assigned a partition number.
            this.PartitionNumber = -1;
            this.PartitionName = name;
            this.PartitionStart = 0;
            this.PartitionEnd = 0;
            this.FirstRecordOrOffset = 0;
            this.IsCircular = isCircular;
            this.IsCorrupt = false;
        }

        /// <summary>
        /// Gets a value indicating whether the partition is being used to store data or not
        /// </summary>
        public bool IsActive {
            // Active needs both a nonzero start and a first record other than the empty flag, so a
            // fresh descriptor, with start 0, is inactive.
            get { return this.PartitionStart > 0 && FirstRecordOrOffset != EmptyPartitionFlag; }
        }

        /// <summary>
        /// Gets Partition Name as display name
        /// </summary>
        /// <returns>Partition Name</returns>
        public override string ToString() {
            return this.PartitionName;
        }
    }
}
