/*
 * Holds the CPR review data of a ZOL case file and converts it between objects and the CprDetails
 * element of the file's Info XML. An instance built with a file path loads lazily: every property
 * accessor calls EnsureLoad, which runs Load once, and Load parses the Info text with ZolParser
 * and passes it to FromXml. Save reopens the file, lets ToXml replace the CprDetails children with
 * the current values, and assigns the XML back to the parser's Info. Enumerations are stored as
 * the integer codes in the private constants. ConvertToInt writes them and the Parse helpers read
 * them back, so both sides must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;
using static RALBEREN.EvmeFen.Resource.Strings;

namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	///     CPR Details
	/// </summary>
	public class CprDetails : ICprDetails
	{
		/// <summary>
		/// Integer codes stored in the XML for each enumeration. ConvertToInt writes them and the
		/// Parse methods read them back, so a new value needs a case on both sides. Every
		/// CprReviewStatus value is written as this single code.
		/// </summary>
		private const int SQLITE_CPRSTATUS_NONE = 0;

		/// <summary>
		/// Codes for CprOrigin. CprOrigin.None has no code: ConvertToInt writes -1 for it, and
		/// ParseCprOrigin turns -1, like any unknown code, back into None.
		/// </summary>
		private const int SQLITE_CPR_PERIODSORIGIN_POWERON     = 0;
		private const int SQLITE_CPR_PERIODSORIGIN_PADSON      = 1;
		private const int SQLITE_CPR_PERIODSORIGIN_AUTOPULSE   = 2;
		private const int SQLITE_CPR_PERIODSORIGIN_USERENTERED = 3;

		/// <summary>
		/// Codes for CprPeriodsMode. None is written as -1 and read back as None through the
		/// default branch.
		/// </summary>
		private const int SQLITE_CPR_PERIODSMODE_AUTOMATIC   = 0;
		private const int SQLITE_CPR_PERIODSMODE_USERENTERED = 1;

		/// <summary>
		/// Codes for VentilationSource. Unlike the other enumerations, None has its own code 0, and
		/// unknown codes also read as None.
		/// </summary>
		private const int SQLITE_VENTSOURCE_NONE        = 0;
		private const int SQLITE_VENTSOURCE_ETCO2       = 1;
		private const int SQLITE_VENTSOURCE_PADS        = 2;
		private const int SQLITE_VENTSOURCE_ECG         = 3;
		private const int SQLITE_VENTSOURCE_USERENTERED = 4;

		/// <summary>
		/// Codes for CprPauseReason. Code 0 and any unknown code both read back as None.
		/// </summary>
		private const int SQLITE_CPRPAUSEREASON_NONE      = 0;
		private const int SQLITE_CPRPAUSEREASON_PRESHOCK  = 1;
		private const int SQLITE_CPRPAUSEREASON_POSTSHOCK = 2;
		private const int SQLITE_CPRPAUSEREASON_OTHER     = 3;

		/// <summary>
		/// Only code 1 reads as Include. Every other value, including -1, reads as None.
		/// </summary>
		private const int SQLITE_AGGREGATE_REPORTING_STATUS_NONE    = 0;
		private const int SQLITE_AGGREGATE_REPORTING_STATUS_INCLUDE = 1;

		/// <summary>
		/// Ventilation data-origin codes. On reading, 0 gives UserEntered and any other value gives
		/// Detected. On writing, every origin other than UserEntered is stored as 1.
		/// </summary>
		private const int DATAORIGIN_USERENTERED = 0;
		private const int DATAORIGIN_CALCULATED  = 1;

		/// <summary>
		/// Folder passed to ZolParser on every Load and Save. Both constructors set it to the
		/// system temp path, and the TempFolder setter can replace it before either call.
		/// </summary>
		private string _tempFolder;

		/// <summary>
		/// File used by the lazy load. Null or empty, as with the default constructor, means
		/// EnsureLoad never loads, and values stay at their defaults until Load or FromXml is
		/// called.
		/// </summary>
		private string m_zolFilePath;

		/// <summary>
		/// Set by Load before anything else, so EnsureLoad starts at most one automatic load per
		/// instance.
		/// </summary>
		private bool zolLoaded;

		private CprReviewStatus m_CprReviewStatus;

		private CprOrigin m_SelectedCprOrigin;

		private CprPeriodsMode m_SelectedCprPeriodsMode;

		/// <summary>
		/// Null when no manual start is set. ToXml writes null as -1.
		/// </summary>
		private int? m_ManualStartSecond;

		private ITimePeriods m_CprPeriods;

		private ICprPausePeriods m_CprPausePeriods;

		private ITimePeriods m_RoscPeriods;

		private VentilationSource m_SelectedVentilationSource;

		/// <summary>
		/// Each detected ventilation list is paired with a flag that FromXml sets from the list's
		/// source-deterministic attribute.
		/// </summary>
		private List<IVentilation> m_Etco2VentilationList;

		private bool m_Etco2VentilationsParsed;

		private List<IVentilation> m_PadsImpedanceVentilationList;

		private bool m_PadsImpedanceVentilationsParsed;

		private List<IVentilation> m_EcgImpedanceVentilationList;

		private bool m_EcgImpedanceVentilationsParsed;

		private List<IVentilation> m_UserEnteredVentilationList;

		private AggregateReportingStatus m_AggregateReportingStatus;

		private ITimePeriods m_ResQPumpPeriods;

		private ITimePeriods m_AutoPulsePeriods;

		/// <summary>
		///     Default constructor
		/// </summary>
		public CprDetails()
		{
			// No file path is kept, so EnsureLoad does nothing for an instance built this way.
			_tempFolder = System.IO.Path.GetTempPath();
		}


		/// <summary>
		///     Constructor with zol file path
		/// </summary>
		/// <param name="zolFilePath"></param>
		public CprDetails(string zolFilePath)
		{
			m_zolFilePath = zolFilePath;
			_tempFolder   = System.IO.Path.GetTempPath();
		}

		/// <summary>
		///     Ensures that the appropriate ZOL file has been loaded.
		/// </summary>
		private void EnsureLoad()
		{
			// Loads only once, and only when a path was given. Load sets zolLoaded before calling
			// FromXml, whose property setters call back into this method, so the flag stops that
			// call from recursing.
			if (!zolLoaded                         &&
			    !string.IsNullOrEmpty(m_zolFilePath))
				Load(m_zolFilePath);
		}

		#region Properties

		/// <summary>
		///     CPR review status
		/// </summary>
		public CprReviewStatus CprReviewStatus
		{
			// Every accessor below, getter and setter alike, calls EnsureLoad first. In a setter,
			// this means the lazy load runs before the new value is stored, so a later first read
			// cannot overwrite a value assigned before loading.
			get
			{
				EnsureLoad();
				return m_CprReviewStatus;
			}
			set
			{
				EnsureLoad();
				m_CprReviewStatus = value;
			}
		}

		/// <summary>
		///     CPR origin
		/// </summary>
		public CprOrigin SelectedCprOrigin
		{
			get
			{
				EnsureLoad();
				return m_SelectedCprOrigin;
			}
			set
			{
				EnsureLoad();
				m_SelectedCprOrigin = value;
			}
		}

		/// <summary>
		///     CPR periods mode
		/// </summary>
		public CprPeriodsMode SelectedCprPeriodsMode
		{
			get
			{
				EnsureLoad();
				return m_SelectedCprPeriodsMode;
			}
			set
			{
				EnsureLoad();
				m_SelectedCprPeriodsMode = value;
			}
		}

		/// <summary>
		///     CPR manual start second (<0 means not specified)
		/// </summary>
		public int? ManualStartSecond
		{
			// Both null and negative values mean not specified, per the summary. ToXml writes null
			// as -1, and FromXml assigns the integer it reads from the element.
			get
			{
				EnsureLoad();
				return m_ManualStartSecond;
			}
			set
			{
				EnsureLoad();
				m_ManualStartSecond = value;
			}
		}

		/// <summary>
		///     CPR periods
		/// </summary>
		public ITimePeriods CprPeriods
		{
			get
			{
				EnsureLoad();
				return m_CprPeriods;
			}
			set
			{
				EnsureLoad();
				m_CprPeriods = value;
			}
		}

		/// <summary>
		///     CPR pause events
		/// </summary>
		public ICprPausePeriods CprPausePeriods
		{
			get
			{
				EnsureLoad();
				return m_CprPausePeriods;
			}
			set
			{
				EnsureLoad();
				m_CprPausePeriods = value;
			}
		}

		/// <summary>
		///     ROSC periods
		/// </summary>
		public ITimePeriods RoscPeriods
		{
			get
			{
				EnsureLoad();
				return m_RoscPeriods;
			}
			set
			{
				EnsureLoad();
				m_RoscPeriods = value;
			}
		}

		/// <summary>
		///     ResQPump periods
		/// </summary>
		public ITimePeriods ResQPumpPeriods
		{
			get
			{
				EnsureLoad();
				return m_ResQPumpPeriods;
			}
			set
			{
				EnsureLoad();
				m_ResQPumpPeriods = value;
			}
		}

		/// <summary>
		///     AutoPulse periods
		/// </summary>
		public ITimePeriods AutoPulsePeriods
		{
			get
			{
				EnsureLoad();
				return m_AutoPulsePeriods;
			}
			set
			{
				EnsureLoad();
				m_AutoPulsePeriods = value;
			}
		}

		/// <summary>
		///     Ventilation source for time line
		/// </summary>
		public VentilationSource SelectedVentilationSource
		{
			get
			{
				EnsureLoad();
				return m_SelectedVentilationSource;
			}
			set
			{
				EnsureLoad();
				m_SelectedVentilationSource = value;
			}
		}


		/// <summary>
		///     EtCO2 Ventilations event markers
		/// </summary>
		public List<IVentilation> Etco2Ventilations
		{
			// The getters return the stored list object itself, so a caller that adds to or
			// removes from it changes what ToXml will write.
			get
			{
				EnsureLoad();
				return m_Etco2VentilationList;
			}
			set
			{
				EnsureLoad();
				m_Etco2VentilationList = value;
			}
		}

		/// <summary>
		///     True if EtCO2 ventilations have been parsed
		/// </summary>
		public bool Etco2VentilationsParsed
		{
			// Not among FromXml's defaults. It changes only when the file has a ventilation parent
			// element; otherwise it keeps its previous value.
			get
			{
				EnsureLoad();
				return m_Etco2VentilationsParsed;
			}
			set
			{
				EnsureLoad();
				m_Etco2VentilationsParsed = value;
			}
		}


		/// <summary>
		///     Pads Impedance Ventilations event markers
		/// </summary>
		public List<IVentilation> PadsImpedanceVentilations
		{
			get
			{
				EnsureLoad();
				return m_PadsImpedanceVentilationList;
			}
			
			set
			{
				EnsureLoad();
				m_PadsImpedanceVentilationList = value;
			}
		}

		/// <summary>
		///     True if Pads Impedance ventilations have been parsed
		/// </summary>
		public bool PadsImpedanceVentilationsParsed
		{
			get
			{
				EnsureLoad();
				return m_PadsImpedanceVentilationsParsed;
			}
			set 
			{
				EnsureLoad();
				m_PadsImpedanceVentilationsParsed = value;
			}
		}


		/// <summary>
		///     ECG Impedance Ventilations event markers
		/// </summary>
		public List<IVentilation> EcgImpedanceVentilations
		{
			get
			{
				EnsureLoad();
				return m_EcgImpedanceVentilationList;
			}
			set
			{
				EnsureLoad();
				m_EcgImpedanceVentilationList = value;
			}
		}

		/// <summary>
		///     True if ECG impedance ventilations have been parsed
		/// </summary>
		public bool EcgImpedanceVentilationsParsed
		{
			get
			{
				EnsureLoad();
				return m_EcgImpedanceVentilationsParsed;
			}
			
			set
			{
				EnsureLoad();
				m_EcgImpedanceVentilationsParsed = value;
			}
		}

		/// <summary>
		///     User Entered Ventilations event markers
		/// </summary>
		public List<IVentilation> UserEnteredVentilations
		{
			get
			{
				EnsureLoad();
				return m_UserEnteredVentilationList;
			}
			set
			{
				EnsureLoad();
				m_UserEnteredVentilationList = value;
			}
		}

		
		/// <summary>
		/// Aggregate reporting flag, stored as code 1 for Include and 0 for None.
		/// </summary>
		public AggregateReportingStatus AggregateReportingStatus
		{
			get
			{
				EnsureLoad();
				return m_AggregateReportingStatus;
			}
			set
			{
				EnsureLoad();
				m_AggregateReportingStatus = value;
			}
		}

		#endregion


		#region Serialization

		/// <summary>
		///     Load from zol file.
		/// </summary>
		/// <param name="zolFilePath"></param>
		public void Load(string zolFilePath)
		{
			// Set before the checks and parsing so that FromXml's property setters, which call
			// EnsureLoad, do not start a second load. It also means that if an exception is thrown
			// below, later accessors do not try the load again.
			zolLoaded = true;
			VerifyPath.File(zolFilePath, ERR_ZOLFILENOTFOUND);
			// The parser exposes the case's Info XML as text, which is parsed into an element tree
			// for FromXml.
			var zol = new ZolParser(zolFilePath, tempFolder:_tempFolder);
			// FromXml resets every value before reading, so a load replaces all state rather than
			// merging into it.
			FromXml(XElement.Parse(zol.Info));
		}

		/// <summary>
		///     Save to zol file.
		/// </summary>
		/// <param name="zolFilePath"></param>
		public void Save(string zolFilePath)
		{
			// Save reads the file's current Info and rewrites only the CprDetails children,
			// leaving the rest of the XML as it was.
			VerifyPath.File(zolFilePath, ERR_ZOLFILENOTFOUND);
			var zol  = new ZolParser(zolFilePath, tempFolder:_tempFolder);
			var info = XElement.Parse(zol.Info);
			// ToXml reads the properties. On an instance created with a path and not yet loaded,
			// that first read loads from m_zolFilePath before anything is written into this file.
			ToXml(info);
			// Assigns the updated XML text back to the parser's Info.
			zol.Info = info.ToString();
		}


		/// <summary>
		///     Path to folder for temporary files
		/// </summary>
		public string TempFolder
		{
			set
			{
				// Null is rejected because the value is passed to ZolParser on every Load and
				// Save.
				if (value == null) throw new ArgumentNullException();
				_tempFolder = value;
			}
			get => _tempFolder;
		}


		/// <summary>
		///     Method for overriding XML element generation.
		/// </summary>
		public virtual void ToXml(XElement doc)
		{
			if (doc == null) throw new ArgumentNullException(nameof(doc));


			// When the Info has no CprDetails element, nothing is written; this method does not
			// create the element.
			var element = doc.Element("CprDetails");
			if (element == null)
				return;

			// Remove all previous data, it will be repopulated
			element.RemoveChild(ELEMENT_CPR_REVIEW_STATUS);
			element.RemoveChild(ELEMENT_SELECTED_CPR_ORIGIN);
			element.RemoveChild(ELEMENT_SELECTED_CPR_PERIODS_MODE);
			element.RemoveChild(ELEMENT_MANUAL_START_SECOND);
			element.RemoveChild(ELEMENT_CPR_PERIODS);
			element.RemoveChild(ELEMENT_CPR_PAUSE_PERIODS);
			element.RemoveChild(ELEMENT_ROSC_PERIODS);
			element.RemoveChild(ELEMENT_SELECTED_VENTILATION_SOURCE);
			element.RemoveChild(ELEMENT_VENTILATION_LIST);
			element.RemoveChild(ELEMENT_AGGREGATE_REPORTING_STATUS);
			// The pump and AutoPulse period elements are removed with Elements().Remove(), which
			// drops every matching child.
			element.Elements(ELEMENT_RESQPUMP_PERIODS).Remove();
			element.Elements(ELEMENT_AUTOPULSE_PERIODS).Remove();

			// Add current data
			element.AddChild(ELEMENT_CPR_REVIEW_STATUS,                        ConvertToInt(CprReviewStatus));
			// ConvertToInt takes object, so each enum is boxed and matched by type. A value with
			// no code in its table is written as -1.
			element.AddChild(ELEMENT_SELECTED_CPR_ORIGIN,                      ConvertToInt(SelectedCprOrigin));
			element.AddChild(ELEMENT_SELECTED_CPR_PERIODS_MODE,                ConvertToInt(SelectedCprPeriodsMode));
			// Null becomes -1, the not-specified value.
			element.AddChild(ELEMENT_MANUAL_START_SECOND, ManualStartSecond != null ? (int) ManualStartSecond : -1);
			// Start and length are rounded to whole seconds in SerializeTimePeriods.
			element.Add(SerializeTimePeriods(ELEMENT_CPR_PERIODS,   CprPeriods));
			element.Add(SerializeCprPausePeriods(ELEMENT_CPR_PAUSE_PERIODS, CprPausePeriods));
			element.Add(SerializeTimePeriods(ELEMENT_ROSC_PERIODS,  RoscPeriods));
			element.Add(SerializeTimePeriods(ELEMENT_AUTOPULSE_PERIODS,  AutoPulsePeriods));
			element.Add(SerializeTimePeriods(ELEMENT_RESQPUMP_PERIODS,  ResQPumpPeriods));
			element.AddChild(ELEMENT_SELECTED_VENTILATION_SOURCE,              ConvertToInt(SelectedVentilationSource));
			// User-entered ventilations go directly under CprDetails. The three detected lists go
			// under the ventilation parent below.
			element.Add(SerializeVentilations(ELEMENT_VENTILATION_LIST, UserEnteredVentilations));
			element.AddChild(ELEMENT_AGGREGATE_REPORTING_STATUS, ConvertToInt(AggregateReportingStatus));

			// An existing parent element is reused, so any other children it has are kept and only
			// the three lists are replaced.
			var ventilationParent = element.Element(ELEMENT_VENTILATION_PARENT);
			if (ventilationParent == null)
			{
				ventilationParent = new XElement(ELEMENT_VENTILATION_PARENT);
				element.Add(ventilationParent);
			}
			else
			{
				// Remove all previous ventilations, they will be repopulated
				ventilationParent.RemoveChild(ELEMENT_CAPNOGRAPHY_EVENTS);
				ventilationParent.RemoveChild(ELEMENT_PADS_IMPEDANCE_EVENTS);
				ventilationParent.RemoveChild(ELEMENT_ECG_IMPEDANCE_EVENTS);
			}
			// Ventilation data is produced by SDK, use data origin attribute
			ventilationParent.Add(SerializeVentilations(ELEMENT_CAPNOGRAPHY_EVENTS, Etco2Ventilations));
			// Written regardless of the parsed flags. Each list gets the source-deterministic
			// attribute, so reading the file back with FromXml sets all three flags to true.
			ventilationParent.Add(SerializeVentilations(ELEMENT_PADS_IMPEDANCE_EVENTS, PadsImpedanceVentilations));
			ventilationParent.Add(SerializeVentilations(ELEMENT_ECG_IMPEDANCE_EVENTS, EcgImpedanceVentilations));
		}


		/// <summary>
		/// Writes one period element per ventilation, splitting elapsed time into whole seconds and
		/// the millisecond component. For 75.2 s that gives seconds=75 and milliseconds=200, which
		/// ParseVentilations adds back to 75.2 s. The sequence must not be null, since foreach
		/// would throw.
		/// </summary>
		private static XElement SerializeVentilations(string elementName, IEnumerable<IVentilation> ventilations)
		{
			var element =
				new XElement(elementName, new XAttribute(ATTRIBUTE_SOURCE_DETERMINISTIC, 1)); // Mark as using new logic
			foreach (var ventilation in ventilations)
				element.Add(new XElement(ELEMENT_PERIOD,
				                         new XAttribute(ATTRIBUTE_SECONDS, (int) ventilation.Elapsed.TotalSeconds),
				                         new XAttribute(ATTRIBUTE_MILLISECONDS, ventilation.Elapsed.Milliseconds),
				                         new XAttribute(ATTRIBUTE_DATA_ORIGIN,
				                                        ventilation.DataOrigin == DataOrigin.UserEntered
					                                        ? DATAORIGIN_USERENTERED
					                                        : DATAORIGIN_CALCULATED),
				                         new XAttribute(ATTRIBUTE_VALID, ventilation.Valid ? 1 : 0)));
			return element;
		}

		/// <summary>
		/// Writes each period's start and length as whole-second text. The custom format "0"
		/// rounds, so a start of 12.6 s is stored as "13" and 12.4 s as "12", and the fraction is
		/// lost.
		/// </summary>
		private static XElement SerializeTimePeriods(string elementName, IEnumerable<ITimePeriod> entries)
		{
			var element = new XElement(elementName);
			foreach (var entry in entries)
			{
				// In Cpr times, milliseconds have no significance.
				var startSeconds  = entry.Start.TotalSeconds.ToString("0");
				var lengthSeconds = entry.Length.TotalSeconds.ToString("0");
				element.Add(new XElement(ELEMENT_PERIOD,
				                         new XElement(ELEMENT_START_SECONDS, startSeconds),
				                         new XElement(ELEMENT_LENGTH_SECONDS, lengthSeconds)));
			}

			return element;
		}

		/// <summary>
		/// Uses the same second rounding as SerializeTimePeriods. It also writes the reason code
		/// from ConvertToInt, the cause cast to its integer value, and the free-text reason,
		/// annotation and cause fields.
		/// </summary>
		private static XElement SerializeCprPausePeriods(string                  elementName,
		                                                 IEnumerable<ICprPausePeriod> entries)
		{
			var element = new XElement(elementName);
			foreach (var entry in entries)
			{
				var startSeconds  = entry.Start.TotalSeconds.ToString("0");
				var lengthSeconds = entry.Length.TotalSeconds.ToString("0");
				element.Add(new XElement(ELEMENT_PERIOD,
				                         new XElement(ELEMENT_START_SECONDS,   startSeconds),
				                         new XElement(ELEMENT_LENGTH_SECONDS,  lengthSeconds),
				                         new XElement(ELEMENT_REASON,          ConvertToInt(entry.Reason)),
				                         new XElement(ELEMENT_REASON_OTHER,    entry.OtherReason),
				                         new XElement(ELEMENT_REASON_ANNOTATION, entry.Annotation),
				                         new XElement(ELEMENT_CAUSE,           (int) entry.Cause),
				                         new XElement(ELEMENT_CAUSE_OTHER,     entry.OtherCause)));
			}

			return element;
		}

		/// <summary>
		///     Method for overriding XML element parsing.
		/// </summary>
		public void FromXml(XElement doc)
		{
			// The argument is checked before any state is reset.
			if (doc == null) throw new ArgumentNullException(nameof(doc));

			//
			// Ensure default values
			//
			CprReviewStatus             = CprReviewStatus.None;
			// Defaults go through the properties. If this is called directly on an instance
			// created with a path that has not loaded yet, the first setter runs the lazy Load,
			// and these assignments then overwrite what it read.
			SelectedCprOrigin           = CprOrigin.None;
			SelectedCprPeriodsMode      = CprPeriodsMode.None;
			ManualStartSecond           = null;
			AggregateReportingStatus = AggregateReportingStatus.None;
			// New collection objects are created, so lists handed out before this call no longer
			// belong to the object's state.
			CprPeriods                  = new TimePeriods();
			RoscPeriods                 = new TimePeriods();
			SelectedVentilationSource   = VentilationSource.None;
			Etco2Ventilations           = new List<IVentilation>();
			PadsImpedanceVentilations   = new List<IVentilation>();
			EcgImpedanceVentilations    = new List<IVentilation>();
			UserEnteredVentilations     = new List<IVentilation>();
			ResQPumpPeriods             = new TimePeriods();
			CprPausePeriods             = new CprPausePeriods();
			AutoPulsePeriods            = new TimePeriods();
			//
			// Expect RALBEREN.EvmeFen.SDK CPR Details section, not current file,  so don't fall back, bail out...
			//
			var element = doc.Element("CprDetails");
			// Without a CprDetails element, the defaults set above remain.
			if (element == null)
				return;

			// Each code goes through its Parse helper. These helpers map unknown codes, including
			// the -1 written for None, to the enum's None value.
			SelectedCprOrigin           = ParseCprOrigin(element.TextValue<int>(ELEMENT_SELECTED_CPR_ORIGIN));
			SelectedCprPeriodsMode      = ParseCprPeriodsMode(element.TextValue<int>(ELEMENT_SELECTED_CPR_PERIODS_MODE));
			ManualStartSecond           = element.TextValue<int>(ELEMENT_MANUAL_START_SECOND);
			AggregateReportingStatus = ParseAggregateReportingStatus(element.TextValue<int>(ELEMENT_AGGREGATE_REPORTING_STATUS));
			CprPeriods                  = ParseTimePeriods(element, ELEMENT_CPR_PERIODS);
			CprPausePeriods             = ParseCprPauseEvents(element, ELEMENT_CPR_PAUSE_PERIODS);
			RoscPeriods                 = ParseTimePeriods(element, ELEMENT_ROSC_PERIODS);
			ResQPumpPeriods             = ParseTimePeriods(element, ELEMENT_RESQPUMP_PERIODS);
			AutoPulsePeriods            = ParseTimePeriods(element, ELEMENT_AUTOPULSE_PERIODS);
			SelectedVentilationSource   = ParseVentilationSource(element.TextValue<int>(ELEMENT_SELECTED_VENTILATION_SOURCE));
			// The deterministic flag of the user-entered list is discarded.
			UserEnteredVentilations     = ParseVentilations(element, ELEMENT_VENTILATION_LIST, out _);

			// When this element is absent, the detected lists stay empty and their parsed flags
			// keep their earlier values.
			var ventilationParent = element.Element(ELEMENT_VENTILATION_PARENT);
			if (ventilationParent != null)
			{
				// The same out variable parsed is reused for each list, and each result is copied to
				// its flag right after the call that produced it.
				Etco2Ventilations         = ParseVentilations(ventilationParent, ELEMENT_CAPNOGRAPHY_EVENTS, out var parsed);
				Etco2VentilationsParsed   = parsed;
				PadsImpedanceVentilations = ParseVentilations(ventilationParent, ELEMENT_PADS_IMPEDANCE_EVENTS, out parsed);
				PadsImpedanceVentilationsParsed = parsed;
				EcgImpedanceVentilations  = ParseVentilations(ventilationParent, ELEMENT_ECG_IMPEDANCE_EVENTS, out parsed);
				EcgImpedanceVentilationsParsed = parsed;
			}
		}


		/// <summary>
		/// Returns an empty list, never null, when the element is missing. deterministic is true
		/// when the element's source-deterministic attribute is non-zero.
		/// </summary>
		private static List<IVentilation> ParseVentilations(XContainer doc, string elementName, out bool deterministic)
		{
			var element       = doc.Element(elementName);
			var ventilations  = new List<IVentilation>();
			deterministic = element.AttributeValue<int>(ATTRIBUTE_SOURCE_DETERMINISTIC) != 0;
			if (element != null)	
			{
				// Each Select wraps the previous anonymous object in a new one, so v.v.v.v.seconds
				// in the last step reaches back to the first value read. The chain reads seconds,
				// milliseconds, data origin and valid from each period's attributes, then adds
				// seconds and milliseconds together into Elapsed.
				ventilations.AddRange(element.Elements(ELEMENT_PERIOD)
				                              .Select(e => new {e, seconds = e.AttributeValue<int>(ATTRIBUTE_SECONDS)})
				                              .Select(
					                              v => new {v, milliseconds = v.e.AttributeValue<int>(ATTRIBUTE_MILLISECONDS)})
				                              .Select(v => new {v, userEntered = v.v.e.AttributeValue<int>(ATTRIBUTE_DATA_ORIGIN)})
				                              .Select(v => new {v, valid = v.v.v.e.AttributeValue<int>(ATTRIBUTE_VALID)})
				                              .Select(v => new Ventilation
				                              {
					                              DataOrigin = v.v.userEntered == DATAORIGIN_USERENTERED
						                              ? DataOrigin.UserEntered
						                              : DataOrigin.Detected,
					                              Elapsed = TimeSpan.FromSeconds(v.v.v.v.seconds) +
					                              TimeSpan.FromMilliseconds(v.v.v.milliseconds),
					                              Valid = v.valid != 0
				                              }));
			}

			return ventilations;
		}


		/// <summary>
		/// Reads start and length as doubles from child elements, so fractional seconds in the file
		/// are kept even though the writer stores only whole seconds. A missing element gives an
		/// empty collection.
		/// </summary>
		private static TimePeriods ParseTimePeriods(XContainer doc, string elementName)
		{
			var periods = new TimePeriods();
			var element = doc.Element(elementName);
			if (element != null)
				periods.AddRange(element.Elements(ELEMENT_PERIOD)
				                        .Select(e => new {e, start       = e.TextValue<double>(ELEMENT_START_SECONDS)})
				                        .Select(e => new {e, lengthSecs  = e.e.TextValue<double>(ELEMENT_LENGTH_SECONDS)})
				                        .Select(e => new TimePeriod
				                        {
					                        Start  = TimeSpan.FromSeconds(e.e.start),
					                        Length = TimeSpan.FromSeconds(e.lengthSecs)
				                        }));

			return periods;
		}

		/// <summary>
		/// Follows the same nested Select pattern. The lambda parameter e wraps the previous step,
		/// so the number of e's in the final initializer counts back to the step that read each
		/// field: seven for start, down to one for otherCause. A missing element gives an empty
		/// collection.
		/// </summary>
		private static ICprPausePeriods ParseCprPauseEvents(XContainer doc, string elementName)
		{
			var events  = new CprPausePeriods();
			var element = doc.Element(elementName);
			if (element != null)
				events.AddRange(element.Elements(ELEMENT_PERIOD).Select(e => new {e,start = e.TextValue<double>(ELEMENT_START_SECONDS)})
				                        .Select(e => new {e,              lengthSecs = e.e.TextValue<double>(ELEMENT_LENGTH_SECONDS)})
				                        .Select(e => new {e,              reason     = ParseCprPauseEventReason(e.e.e.TextValue<int>(ELEMENT_REASON))})
				                        .Select(e => new {e,              other      = e.e.e.e.TextValue<string>(ELEMENT_REASON_OTHER)})
				                        .Select(e => new {e,              annotation = e.e.e.e.e.TextValue<string>(ELEMENT_REASON_ANNOTATION)})
				                        .Select(e => new {e,              cause      = e.e.e.e.e.e.TextValue<CprPauseCause>(ELEMENT_CAUSE)})
				                        .Select(e => new {e,              otherCause = e.e.e.e.e.e.e.TextValue<string>(ELEMENT_CAUSE_OTHER)})
				                        .Select(e => new CprPausePeriod
				                        {
					                        Start        = TimeSpan.FromSeconds(e.e.e.e.e.e.e.start),
					                        Length       = TimeSpan.FromSeconds(e.e.e.e.e.e.lengthSecs),
					                        Reason       = e.e.e.e.e.reason,
					                        OtherReason  = e.e.e.e.other,
					                        Annotation   = e.e.e.annotation,
					                        Cause        = e.e.cause,
					                        OtherCause   = e.otherCause }));
			return events;
		}

		/// <summary>
		///     Map ventilations source to list of ventilations
		/// </summary>
		/// <returns></returns>
		private IEnumerable<IVentilation> MapVentilations()
		{
			// Picks the list for the selected ventilation source. None gives null rather than an
			// empty list, and a value outside the enumeration throws.
			switch (SelectedVentilationSource)
			{
				case VentilationSource.None:
					return null;
				case VentilationSource.Etco2:
					return Etco2Ventilations;
				case VentilationSource.PadsImpedance:
					return PadsImpedanceVentilations;
				case VentilationSource.EcgImpedance:
					return EcgImpedanceVentilations;
				case VentilationSource.UserEntered:
					return UserEnteredVentilations;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Takes object so one method can serve every enum. The type patterns decide which table
		/// applies, and any unlisted value or type falls through to -1.
		/// </summary>
		private static int ConvertToInt(object value)
		{
			switch (value)
			{
				case CprReviewStatus _:
					return SQLITE_CPRSTATUS_NONE;
				case CprOrigin cprOrigin:
					switch (cprOrigin)
					{
						case CprOrigin.PowerOn:
							return SQLITE_CPR_PERIODSORIGIN_POWERON;
						case CprOrigin.PadsOn:
							return SQLITE_CPR_PERIODSORIGIN_PADSON;
						case CprOrigin.AutoPulsePowerOn:
							return SQLITE_CPR_PERIODSORIGIN_AUTOPULSE;
						case CprOrigin.UserEntered:
							return SQLITE_CPR_PERIODSORIGIN_USERENTERED;
						default:
							return -1;
					}
				case CprPeriodsMode periodsMode:
					switch (periodsMode)
					{
						case CprPeriodsMode.Automatic:
							return SQLITE_CPR_PERIODSMODE_AUTOMATIC;
						case CprPeriodsMode.UserEntered:
							return SQLITE_CPR_PERIODSMODE_USERENTERED;
						default:
							return -1;
					}
				case VentilationSource ventilationSource:
					switch (ventilationSource)
					{
						case VentilationSource.None:
							return SQLITE_VENTSOURCE_NONE;
						case VentilationSource.Etco2:
							return SQLITE_VENTSOURCE_ETCO2;
						case VentilationSource.PadsImpedance:
							return SQLITE_VENTSOURCE_PADS;
						case VentilationSource.EcgImpedance:
							return SQLITE_VENTSOURCE_ECG;
						case VentilationSource.UserEntered:
							return SQLITE_VENTSOURCE_USERENTERED;
						default:
							return -1;
					}
				case CprPauseReason pauseReason:
					switch (pauseReason)
					{
						case CprPauseReason.None:
							return SQLITE_CPRPAUSEREASON_NONE;
						case CprPauseReason.PreShock:
							return SQLITE_CPRPAUSEREASON_PRESHOCK;
						case CprPauseReason.PostShock:
							return SQLITE_CPRPAUSEREASON_POSTSHOCK;
						case CprPauseReason.Other:
							return SQLITE_CPRPAUSEREASON_OTHER;
					}

					// An unlisted pause reason breaks out to the -1 at the end.
					break;

				case AggregateReportingStatus reportingStatus:
					switch (reportingStatus)
					{
						case AggregateReportingStatus.None:
							return SQLITE_AGGREGATE_REPORTING_STATUS_NONE;
						case AggregateReportingStatus.Include:
							return SQLITE_AGGREGATE_REPORTING_STATUS_INCLUDE;
					}

					break;
			}

			return -1;
		}

		/// <summary>
		/// Reverses the CprOrigin table in ConvertToInt. -1 and any other unknown code become None.
		/// </summary>
		private static CprOrigin ParseCprOrigin(int origin)
		{
			switch (origin)
			{
				case SQLITE_CPR_PERIODSORIGIN_POWERON:
					return CprOrigin.PowerOn;
				case SQLITE_CPR_PERIODSORIGIN_PADSON:
					return CprOrigin.PadsOn;
				case SQLITE_CPR_PERIODSORIGIN_AUTOPULSE:
					return CprOrigin.AutoPulsePowerOn;
				case SQLITE_CPR_PERIODSORIGIN_USERENTERED:
					return CprOrigin.UserEntered;
				default:
					return CprOrigin.None;
			}
		}

		private static CprPeriodsMode ParseCprPeriodsMode(int mode)
		{
			switch (mode)
			{
				case SQLITE_CPR_PERIODSMODE_AUTOMATIC:
					return CprPeriodsMode.Automatic;
				case SQLITE_CPR_PERIODSMODE_USERENTERED:
					return CprPeriodsMode.UserEntered;
				default:
					return CprPeriodsMode.None;
			}
		}

		/// <summary>
		/// Code 0 and unknown codes both give None.
		/// </summary>
		private static VentilationSource ParseVentilationSource(int source)
		{
			switch (source)
			{
				case SQLITE_VENTSOURCE_NONE:
					return VentilationSource.None;
				case SQLITE_VENTSOURCE_ETCO2:
					return VentilationSource.Etco2;
				case SQLITE_VENTSOURCE_PADS:
					return VentilationSource.PadsImpedance;
				case SQLITE_VENTSOURCE_ECG:
					return VentilationSource.EcgImpedance;
				case SQLITE_VENTSOURCE_USERENTERED:
					return VentilationSource.UserEntered;
				default:
					return VentilationSource.None;
			}
		}

		/// <summary>
		/// Code 0 falls to the default branch, which also gives None.
		/// </summary>
		private static CprPauseReason ParseCprPauseEventReason(int reason)
		{
			switch (reason)
			{
				case SQLITE_CPRPAUSEREASON_PRESHOCK:
					return CprPauseReason.PreShock;
				case SQLITE_CPRPAUSEREASON_POSTSHOCK:
					return CprPauseReason.PostShock;
				case SQLITE_CPRPAUSEREASON_OTHER:
					return CprPauseReason.Other;
				default:
					return CprPauseReason.None;
			}
		}

		/// <summary>
		/// Only code 1 means Include.
		/// </summary>
		private static AggregateReportingStatus ParseAggregateReportingStatus(int status) =>
			status == SQLITE_AGGREGATE_REPORTING_STATUS_INCLUDE ? AggregateReportingStatus.Include : AggregateReportingStatus.None;
		#endregion
	}
}
