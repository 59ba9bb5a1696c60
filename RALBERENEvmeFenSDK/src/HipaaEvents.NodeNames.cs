// Written for this build: the other half of HipaaEvents, the names of its section of the case
// information, was missing.
namespace RALBEREN.EvmeFen.SDK
{
   public partial class HipaaEvents
   {
      /// <summary>
      /// The events stand under Data/HipaaEvents/Events of the case information.
      /// </summary>
      private const string XML_DATA_NODE = "Data";
      private const string XML_DATA_EVENTS_NODE = "HipaaEvents";
      private const string XML_DATA_EVENT_EVENTS_NODE = "Events";
   }
}
