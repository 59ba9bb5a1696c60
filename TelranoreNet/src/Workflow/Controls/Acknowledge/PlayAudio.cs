/*
 * Reads the optional playAudio section of a template, keeping only its name.
 */
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    /// <summary>
    /// PlayAudio
    /// </summary>
    public class PlayAudio
    {
        public string Name { get; set; }

        /// <summary>
        /// FromJson
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static PlayAudio FromJson(JToken parent)
        {
            // A missing playAudio key, or a null parent, returns null, which is why callers use
            // PlayAudio?.Execute().
            var child = parent?["playAudio"];
            if (child == null)
            {
                return null;
            }

            return new PlayAudio
            {
                Name = child.ParseString("name")
            };
        }

        public void Execute()
        {
        }
    }
}
