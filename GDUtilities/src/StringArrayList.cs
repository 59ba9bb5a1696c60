using System.Collections.Generic;

namespace GDUtilities
{
    /// <summary>
    /// A list of strings.
    /// </summary>
    public class StringArrayList : List<string>
    {
    }
}
