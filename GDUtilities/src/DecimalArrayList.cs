using System.Collections.Generic;

namespace GDUtilities
{
    /// <summary>
    /// A list of decimals.
    /// </summary>
    public class DecimalArrayList : List<decimal>
    {
    }
}
