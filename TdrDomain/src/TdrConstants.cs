namespace TdrDomain
{
    /// <summary>
    /// Layout versions of the data elements that have no version of their own; a higher number is
    /// a later layout.
    /// </summary>
    public static class TdrConstants
    {
        public static class TrendDataElement
        {
            public const ushort TrendDataElementV1 = 1;
            public const ushort TrendDataElementV2 = 2;
            public const ushort TrendDataElementV3 = 3;
            public const ushort TrendDataElementV4 = 4;
            public const ushort TrendDataElementV5 = 5;
            public const ushort TrendDataElementV6 = 6;
            public const ushort TrendDataElementV7 = 7;
        }
    }
}
