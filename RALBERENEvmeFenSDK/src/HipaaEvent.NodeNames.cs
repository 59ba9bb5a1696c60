// Written for this build: the other half of HipaaEvent, the names of its node, was missing.
namespace RALBEREN.EvmeFen.SDK
{
   public partial class HipaaEvent
   {
      /// <summary>
      /// One event is a HipaaEvent node whose Key attribute holds the event type, with DateTime,
      /// User and Details children.
      /// </summary>
      private const string XML_HIPAA_EVENT_NODE = "HipaaEvent";
      private const string XML_PARAMETER_KEY = "Key";
      private const string XML_DATA_EVENT_DATE_TIME = "DateTime";
      private const string XML_PARAMETER_USER = "User";
      private const string XML_PARAMETER_DETAILS = "Details";
   }
}
