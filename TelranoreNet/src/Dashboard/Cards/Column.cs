/*
 * Describes one dashboard column as read from the configuration JSON: the DynamicProperties key it
 * shows, its header, width and layout flags. The ETA helpers build derived key names by appending
 * fixed suffixes.
 */
namespace Telranor.eNet.Dashboard.Cards
{
	public class Column
	{
		public static string ETA_ARRIVAL_TIME_SUFFIX = "_EtaArrivalTime";
		public static string ETA_IN_MINUTES_SUFFIX = "_EtaInMinutes";
		public static string LEGACY_ETA_PROPERTY_NAME = "EtaText";
		public static string MESSAGE_SUBJECT_PROPERTY_NAME = "MessageSubject";
		public static string AMBULANCE_PROPERTY_NAME = "AmbulanceName";

		public string PropertyName { get; set; }
		public string Label { get; set; }
		public string Width { get; set; }
		public bool IsCaseOnly { get; set; }
		public bool Squeeze { get; set; }
		public int MessageColumnSpan { get; set; }
		public bool IsEta { get; set; }

		/// <summary>
		/// These defaults remain for any setting missing from the JSON, so a column is Auto width,
		/// case-only and unsqueezed unless told otherwise.
		/// </summary>
		public Column()
		{
			Width = "Auto";
			IsCaseOnly = true;
			Squeeze = false;
			MessageColumnSpan = 1;
			IsEta = false;
		}

		public string GetEtaArrivalTimePropertyName()
		{
			return PropertyName + ETA_ARRIVAL_TIME_SUFFIX;
		}

		public string GetEtaInMinutesPropertyName()
		{
			return PropertyName + ETA_IN_MINUTES_SUFFIX;
		}
	}
}
