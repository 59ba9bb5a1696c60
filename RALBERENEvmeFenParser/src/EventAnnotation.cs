using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a customer specified mechanism to insert descriptive information.</summary>
    [ComVisible(false)]
    public class EventAnnotation : Event, IEventAnnotation
    {
        /// <summary>
        /// Title and Text have public setters. Text here hides the read-only base Text, so
        /// Event.ToString logic does not see it.
        /// </summary>
        public EventAnnotation(int second, int millisecond, string title, string text)
            : base(second, millisecond, EventType.Annotation)
        {
            Title = title;
            Text = text;
        }

        /// <summary>Gets the local annotation title assigned by the annotation purpose in Structured SR.</summary>
        public string Title { get; set; }
        
        /// <summary>Gets the local annotation text description in Structured SR.</summary>
        public string Text { get; set; }
        
        public override string ToString()
        {
            // Only the title appears in the description, and the text is left out.
            return string.Format(RsManager.EventAnnotation, Title);
        }
    }
}
