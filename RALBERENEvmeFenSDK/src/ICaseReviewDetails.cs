using System;
using System.Collections.Generic;

using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	[Serializable]
	public enum CaseType
	{
		/// <summary>
		/// Stored values are these GUIDs, not the enum ordinals, so the GUIDs must never change.
		/// New members can be added safely as long as each gets its own unique GUID.
		/// </summary>
		[EnumGuid("3A919D89-B246-4419-A06E-01C2DA9FE680")]
		Unset,
		[EnumGuid("F448D7CF-6B01-462D-BA75-03FBCD4AA68F")]
		Clinical,
		[EnumGuid("152BAC9C-D460-4ABC-BBAC-49DBB0A73420")]
		Simulated,
		[EnumGuid("85920AD4-0E93-4EBC-BCB5-D7B9245A23CA")]
		Other,
		[EnumGuid("F0CA3A7A-F84C-43E1-811E-37336B27C678")]
		NonClinical,
	}

	//--------------------------------------------------------------------------
	/// <summary>
	/// Interface for tracking case tags, case type, CWF key, parsed key (for UI artifacts), and whether the case has been reviewed.
	/// Note: Case Tags are serialized as a single CSV string to support proper de-serialization into the Device Data module.
	/// </summary>
	public interface ICaseReviewDetails
	{
		void Load( string zolFilePath );
		void Save( string zolFilePath );

		IList<string> CaseTags { get; set; }

		/// <summary>
		/// Holds one of the CaseType EnumGuid values rather than the enum itself.
		/// </summary>
		Guid CaseType { get; set; }

		/// <summary>
		/// Null until a parsed detail key has been assigned.
		/// </summary>
		Guid? ParsedCaseDetailKey { get; set; }

		bool HasBeenReviewed { get; set; }

		/// <summary>
		/// Null when no CWF file is linked to the case.
		/// </summary>
		Guid? CwfFileKey { get; set; }
	}

	//--------------------------------------------------------------------------
} // namespace RALBEREN.EvmeFen.SDK
