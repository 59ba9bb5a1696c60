using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;

using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;


namespace RALBEREN.EvmeFen.SDK
{
   /// <summary>
   /// Provides implementation of IHipaaEvents.
   /// </summary>
   /// <inheritdoc cref="IHipaaEvents" />
   public partial class HipaaEvents : IHipaaEvents
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="HipaaEvents"/> class.
      /// </summary>
      public HipaaEvents()
      {
         m_TempFolder = Path.GetTempPath();
     }

      /// <summary>
      /// Initializes a new instance of the <see cref="HipaaEvents"/> class.
      /// </summary>
      /// <param name="zolFilePath">Path to the RALBEREN Zip File (.zol) that contains the data to be read.</param>
      public HipaaEvents( string zolFilePath )
         : this()
      {
         m_ZolFilePath = zolFilePath;
      }

      /// <summary>
      /// Loads lazily from the path given at construction, once only, so an Add on a fresh instance
      /// appends to the stored events instead of replacing them on a later load.
      /// </summary>
      private void EnsureAutoLoad()
      {         
         if ( !m_HasLoadedViaFile && !string.IsNullOrEmpty( m_ZolFilePath ) )
         {
            Load( m_ZolFilePath );
         }    
      }
      
      /// <summary>
      /// Saves the HIPAA data to the path provided.
      /// </summary>
      /// <param name="zolFilePath">Path to the RALBEREN Zip File (.zol) that contains the data to be read.</param>
      /// <exception cref="ArgumentNullException"></exception>
      /// <exception cref="DirectoryNotFoundException"></exception>
      public void Save( string zolFilePath )
      {
         // Save reads the archive's existing info XML and merges the events into it, so the file
         // must already exist.
         VerifyPath.File( zolFilePath, "zolFilePath" );
         EnsureAutoLoad();

         var _Parser = new ZolParser( zolFilePath, m_TempFolder );
         var _DataXml = XElement.Parse( _Parser.Info, LoadOptions.None );
         ToXml( _DataXml );
         // Assigning Info writes the changed XML back into the archive.
         _Parser.Info = _DataXml.ToString();
      }

      /// <summary>
      /// Loads the HIPAA data from the path provided.
      /// </summary>
      /// <param name="zolFilePath">Path to the RALBEREN Zip File (.zol) that contains the data to be read.</param>
      /// <exception cref="ArgumentNullException"></exception>
      /// <exception cref="DirectoryNotFoundException"></exception>
      /// <exception cref="FormatException"></exception>
      public void Load( string zolFilePath )
      {
         // Set before the path check so a failing load is not retried by every later Items or Add
         // call.
         m_HasLoadedViaFile = true;

         VerifyPath.File( zolFilePath, "zolFilePath" );

         var _Parser = new ZolParser( zolFilePath, m_TempFolder );
         var _CaseDataXml = XElement.Parse( _Parser.Info, LoadOptions.None );

         FromXml( _CaseDataXml );
      }

      /// <inheritdoc cref="IHipaaEvents.TempFolder" />
      public string TempFolder
      {
         get => m_TempFolder;
         set => m_TempFolder = VerifyPath.Directory( value );
      }

      /// <inheritdoc cref="IHipaaEvents.Items" />
      public IHipaaEvent[] Items
      {
         get
         {
            // Same lazy load as EnsureAutoLoad; both must use the same condition.
            if ( !m_HasLoadedViaFile && !string.IsNullOrEmpty( m_ZolFilePath ) )
            {
               Load( m_ZolFilePath );
            }

            // Returns a copy, so changing the array does not change the stored events.
            return m_Events.ToArray();
         }
      }

      /// <summary>
      /// Writes the HipaaEventss object to XML
      /// </summary>
      /// <param name="doc">The document that the eventList will be written to.</param>
      public virtual void ToXml( XElement doc )
      {
         if ( doc == null )
         {
            throw new ArgumentNullException( "doc" );
         }

         // Missing data, events or items nodes are created, so this works on an info document that
         // has no events yet.
         XElement dataNode = doc.Element( XML_DATA_NODE );
         if ( dataNode == null )
         {
            dataNode = new XElement( XML_DATA_NODE );
            doc.Add( dataNode );
         }

         XElement _HipaaNode = dataNode.Element( XML_DATA_EVENTS_NODE );
         if ( _HipaaNode == null )
         {
            _HipaaNode = new XElement( XML_DATA_EVENTS_NODE );
            dataNode.Add( _HipaaNode );
         }

         XElement _ItemsNode = _HipaaNode.Element( XML_DATA_EVENT_EVENTS_NODE );
         if ( _ItemsNode == null )
         {
            _ItemsNode = new XElement( XML_DATA_EVENT_EVENTS_NODE );
            _HipaaNode.Add( _ItemsNode );
         }
         else
         {
            // Existing entries are removed first; the in-memory list is written as the whole
            // trail, so Save loads the stored events before it writes.
            _ItemsNode.RemoveAll();
         }

         // Only HipaaEvent instances are written; other IHipaaEvent implementations in the list
         // are skipped.
         foreach ( HipaaEvent item in m_Events.OfType<HipaaEvent>() )
         {
            item.ToXml( _ItemsNode );
         }
      }

      /// <summary>
      /// Reads the HIPAA events from XML
      /// </summary>
      /// <param name="doc">The document that the eventList will be read from.</param>
      public void FromXml( XElement doc )
      {
         if ( doc == null )
         {
            throw new ArgumentNullException( "doc" );
         }

         // Cleared before the structure checks, so a document without events leaves the list empty
         // rather than unchanged.
         m_Events.Clear();

         XElement dataNode = doc.Element( XML_DATA_NODE );
         if ( dataNode == null )
         {
            return;
         }

         XElement _HipaaNode = dataNode.Element( XML_DATA_EVENTS_NODE );
         if ( _HipaaNode == null )
         {
            return;
         }

         XElement _EventNode = _HipaaNode.Element( XML_DATA_EVENT_EVENTS_NODE );
         if ( _EventNode == null )
         {
            return;
         }

         // Every child element is read as an event regardless of its name.
         foreach ( XElement _Event in _EventNode.Elements() )
         {
            HipaaEvent _HipaaEvent = new HipaaEvent();
            _HipaaEvent.FromXml( _Event );
            m_Events.Add( _HipaaEvent );
         }
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserViewedCaseHipaaEvent(DateTime, string)" />
      public void AddUserViewedCaseHipaaEvent( DateTime dateTime, string userName )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = "Private Health Information viewed",
            EventType = EnumHipaaEventType.UserViewedCase,
            Username = userName
         } );
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserExportedCaseToLocationHipaaEvent(DateTime, string, string)" />
      public void AddUserExportedCaseToLocationHipaaEvent( DateTime dateTime, string userName, string locationOfExport )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = locationOfExport,
            EventType = EnumHipaaEventType.UserExportedCaseToLocation,
            Username = userName
         } );
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserEnteredNoteHipaaEvent(DateTime, string, string)" />
      public void AddUserEnteredNoteHipaaEvent( DateTime dateTime, string userName, string textOfUserNote )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = textOfUserNote,
            EventType = EnumHipaaEventType.UserEnteredNote,
            Username = userName
         } );
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserExportedToNRCPRForValidationHipaaEvent(DateTime, string)" />
      public void AddUserExportedToNRCPRForValidationHipaaEvent( DateTime dateTime, string userName )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = "Exported as de-identified file",
            EventType = EnumHipaaEventType.UserExportedToNRCPRForValidation,
            Username = userName
         } );
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserAdjustedPowerOnTimeHipaaEvent(DateTime, string, string, string)" />
      public void AddUserAdjustedPowerOnTimeHipaaEvent( DateTime dateTime, string userName, string oldPowerOnTimeValue, string newPowerOnTimeValue )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = "Old power on time: " + oldPowerOnTimeValue + ", New power on time: " + newPowerOnTimeValue,
            EventType = EnumHipaaEventType.UserAdjustedPowerOnTime,
            Username = userName
         } );
      }

      /// <inheritdoc cref="IHipaaEvents.AddUserPrintedReportHipaaEvent(DateTime, string, string)" />
      public void AddUserPrintedReportHipaaEvent( DateTime dateTime, string userName, string reportName )
      {
         EnsureAutoLoad();

         m_Events.Add( new HipaaEvent()
         {
            DateTime = dateTime,
            Details = reportName,
            EventType = EnumHipaaEventType.UserPrintedReport,
            Username = userName
         } );
      }

      string m_TempFolder;
      bool m_HasLoadedViaFile;
      string m_ZolFilePath;

      private readonly List<IHipaaEvent> m_Events = new List<IHipaaEvent>();
   }
}
