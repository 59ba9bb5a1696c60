/*
 * Pairs a command id, Undefined by default, with a list of string arguments that starts empty.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Video.Ptz
{
    // id indicates command identifier.

    public class ImCommand   
    {
        public ImCommandId Id { get; set; } 
        public List<string> Arguments { get; set; }

        public ImCommand(ImCommandId id = ImCommandId.Undefined)
        {
            Id = id;
            Arguments = new List<string>();
        }
    }
}
