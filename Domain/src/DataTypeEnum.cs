/*
 * Names integer sample encodings by signedness and bit width, numbered 1 to 6.
 */
namespace Domain
{
     public enum DataTypeEnum
    {
        int16Data = 1,
        uint16Data = 2,
        int24Data = 3,
        uint24Data = 4,
        int32Data = 5,
        uint32Data = 6
    };

}
