/*
 * Declares an empty class with no members, state or behavior.
 */
namespace TdrDomain
{
    using Domain;

    public class CaseTdr
    {
    }
}
