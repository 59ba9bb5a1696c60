namespace Domain
{
    public enum NumericRangeEnum
    {
        Valid,   // Normal numeric value
        Invalid, // Invalid numeric value
        UnderRange, // Value is less than channel's valid range
        OverRange // Value is greater than channel's valid range
    };

}
