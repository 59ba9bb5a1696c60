/*
 * Gives VersatileXParser a fixed COM class GUID and declares IDefibParserEvents as its COM event
 * source, adding no behaviour of its own.
 */
using System.Runtime.InteropServices;
// ReSharper disable CheckNamespace
// ReSharper disable RedundantUsingDirective.Global

namespace RALBEREN.EvmeFen.Parser
{
    [Guid("434D416B-7528-4C78-B37A-CF6598A6FE8D")]
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    public class XParser : VersatileXParser
    {
        #region Constructors
        public XParser()
        {

        }
        #endregion
    }
}
