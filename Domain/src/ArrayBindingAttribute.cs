using System;

namespace Domain
{
    /// <summary>
    /// Marks an array member whose length is held in another member of the same record, and the
    /// type of its elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ArrayBindingAttribute : Attribute
    {
        public Type ElementType { get; private set; }

        public string CountMember { get; private set; }

        public ArrayBindingAttribute(Type elementType, string countMember)
        {
            ElementType = elementType;
            CountMember = countMember;
        }
    }
}
