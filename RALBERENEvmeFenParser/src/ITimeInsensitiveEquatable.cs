/*
 * Declares a contravariant single-method equality check, TimeInsensitiveEquals, which IVital
 * implements.
 */
namespace RALBEREN.EvmeFen.Parser
{
    public interface ITimeInsensitiveEquatable<in T>
    {
        bool TimeInsensitiveEquals(T other);
    }
}
