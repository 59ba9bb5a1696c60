using System;

namespace Domain
{
    /// <summary>
    /// Marks a dictionary member holding as many entries as another member of the same record
    /// counts, and the type of its keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ArrayBindingContainerAttribute : Attribute
    {
        public Type KeyType { get; private set; }

        public string CountMember { get; private set; }

        public ArrayBindingContainerAttribute(Type keyType, string countMember)
        {
            KeyType = keyType;
            CountMember = countMember;
        }
    }
}
