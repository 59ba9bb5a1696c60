// Written for this build: the XML node names and fixed texts that the SDK's classes use were
// missing; each value is the plain name of its constant.
namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	/// Names of the nodes, extensions and parameters that the SDK reads and writes.
	/// </summary>
	public static class Name
	{
		/// <summary>
		/// Nodes of the case information that identify a participant.
		/// </summary>
		public static class EvmeFen
		{
			public const string XmlNodeMLSEntryUUID = "MLSEntryUUID";
			public const string XmlNodeMLSRecordUUID = "MLSRecordUUID";
			public const string XmlNodeMLSExternalEventID = "MLSExternalEventID";
			public const string XmlNodePatientUUID = "PatientUUID";
			public const string XmlNodePatientDOB = "PatientDOB";
			public const string XmlNodePatientMedicalRecordNumber = "PatientMedicalRecordNumber";
			public const string XmlNodePatientEndCareID = "PatientEndCareID";
			public const string XmlNodePatientLastName = "PatientLastName";
			public const string XmlNodePatientFirstName = "PatientFirstName";
			public const string XmlNodePatientMiddleName = "PatientMiddleName";
			public const string XmlNodeMedicationEventEKUUID = "MedicationEventEKUUID";
		}

		public static class ZolParser
		{
			public const string ZoleFileExtension = ".zol";
		}

		public static class Resources
		{
			/// <summary>
			/// The parameter named when a case file is missing.
			/// </summary>
			public const string m_NoZoleFile = "zolFilePath";
		}

		public static class SDK
		{
			public const string m_EvmeFenTag = "EvmeFen";
			public const string m_AnnotationsSectionTag = "Annotations";
		}
	}
}
