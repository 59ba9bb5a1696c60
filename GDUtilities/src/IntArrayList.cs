using System.Collections.Generic;

namespace GDUtilities
{
    /// <summary>
    /// A list of ints.
    /// </summary>
    public class IntArrayList : List<int>
    {
    }
}
