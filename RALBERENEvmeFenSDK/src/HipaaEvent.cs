/*
 * Holds one audit event (type, user, timestamp, details) and converts it to and from an XML
 * element. Construction sets defaults and runs a license check. FromXml reads the type from an
 * integer attribute and the other fields from child values. ToXml appends a new element with those
 * same parts to a given parent.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.License;


namespace RALBEREN.EvmeFen.SDK
{
   /// <summary>
   /// Provides implemenation of IHipaaEvent
   /// </summary>
   /// <inheritdoc cref="IHipaaEvent" />
   public partial class HipaaEvent : IHipaaEvent
   {
      /// <inheritdoc cref="IHipaaEvent.EventType" />
      public EnumHipaaEventType? EventType { get => m_EventType; set => m_EventType = value; }

      /// <inheritdoc cref="IHipaaEvent.Username" />
      public string Username { get => m_UserName; set => m_UserName = value; }

      /// <inheritdoc cref="IHipaaEvent.DateTime" />
      public DateTime DateTime { get => m_DateTime; set => m_DateTime = value; }

      /// <inheritdoc cref="IHipaaEvent.Details" />
      public string Details { get => m_Details; set => m_Details = value; }

      /// <summary>
      /// Initializes a new instance of the <see cref="HipaaEvent"/> class.
      /// </summary>
      public HipaaEvent()
      {
         // EventType starts null, but ToXml reads EventType.Value, which throws on null, so a type
         // must be set before writing.
         EventType = null;
         Username = string.Empty;
         DateTime = DateTime.Now;
         Details = string.Empty;

         // The license check runs on every construction, including for each event read from XML.
         var license = new License.License();
         license.ValidateLicense();
      }

      /// <inheritdoc cref="IHipaaEvent.FromXml(XElement)" />
      public void FromXml(XElement node)
      {
         if ( node == null )
         {
            throw new ArgumentNullException( "node" );
         }

         string _dateTime = XmlHelper.TextValue<string>( node, XML_DATA_EVENT_DATE_TIME );
         // Text with a zone offset or Z matches the first format, and text without one matches the
         // second. Missing or unparseable text gives DateTime.MinValue instead of throwing.
         DateTime = DateTime.TryParseExact( _dateTime, DATE_TIME_FORMATS, null, DateTimeStyles.None, out DateTime dateTime )
            ? dateTime
            : DateTime.MinValue;

         // A missing attribute causes a NullReferenceException and non-numeric text a
         // FormatException; the cast does not check that the number is a defined member.
         EventType = (EnumHipaaEventType)int.Parse( node.Attribute( XML_PARAMETER_KEY ).Value );

         Username = XmlHelper.TextValue<string>( node, XML_PARAMETER_USER );
         Details = XmlHelper.TextValue<string>( node, XML_PARAMETER_DETAILS );
      }

      /// <inheritdoc cref="IHipaaEvent.ToXml(XElement)" />
      public void ToXml(XElement parent)
      {
         if ( parent == null )
         {
            throw new ArgumentNullException( "parent" );
         }

         var _event = new XElement( XML_HIPAA_EVENT_NODE );
         _event.Add( new XAttribute( XML_PARAMETER_KEY, (int)EventType.Value ) );

         // The first format includes the offset for local times, and F drops trailing zeros, so
         // FromXml can read this back.
         XmlHelper.AddChild( _event, XML_DATA_EVENT_DATE_TIME, DateTime.ToString( DATE_TIME_FORMATS[ 0 ] ) );
         // Null is replaced with empty text so the child element is always written.
         XmlHelper.AddChild( _event, XML_PARAMETER_USER, Username ?? string.Empty );
         XmlHelper.AddChild( _event, XML_PARAMETER_DETAILS, Details ?? string.Empty );

         parent.Add( _event );
      }

      private EnumHipaaEventType? m_EventType;
      private string m_UserName;
      private DateTime m_DateTime;
      private string m_Details;

      /// <summary>
      /// Order matters: index 0 is the format used for writing.
      /// </summary>
      private readonly string[] DATE_TIME_FORMATS = { "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" };
   }
}
