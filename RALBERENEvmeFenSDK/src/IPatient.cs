/*
 * Describes patient demographics loaded from and saved to a .zol path. Name has only a getter,
 * unlike the separate last, first and middle parts and the generation. Height and weight are
 * strings with separate unit enums, each of which has None as its first member. The age group is
 * held as a Guid rather than as the PatientAgeGroup enum.
 */
using System;

using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	[Serializable]
	public enum GenderType
	{
		Unknown,
		Male,
		Female
	}

	//--------------------------------------------------------------------------
	public enum PatientAgeGroup
	{
		/// <summary>
		/// Each member carries a fixed EnumGuid value; IPatient stores the age group as a Guid, not
		/// as this enum.
		/// </summary>
		[EnumGuid("80F59DFA-1427-4D84-B840-795221233A75")]
		Adult,
		[EnumGuid("4C3015EF-62DB-42AC-885A-626BD01CFAC1")]
		Pediatric,
		[EnumGuid("ED6D9DB2-4FCF-4E34-AC35-A58F7CA89F53")]
		Infant,
	}

	//--------------------------------------------------------------------------
	[Serializable]
	public enum GenerationType
	{
		None,
		I,
		II,
		III,
		IV,
		V,
		Jr,
		Sr
	}

	//--------------------------------------------------------------------------
	[Serializable]
	public enum RaceType
	{
		Unknown,
		White,
		Black,
		Hispanic,
		Asian,
		AmericanIndian,
		Other,
		Undocumented
	}

	//--------------------------------------------------------------------------
	[Serializable]
	public enum HeightUnits
	{
		None,
		Inches,
		Centimeters,
		Meters
	}

	//--------------------------------------------------------------------------
	[Serializable]
	public enum WeightUnits
	{
		None,
		Pounds,
		Kilograms,
		Grams
	}

	//--------------------------------------------------------------------------
	public interface IPatient
	{
		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path

		string Identifier { get; set; }

		string LastName { get; set; }
		string FirstName { get; set; }
		string Middle { get; set; }

		GenerationType Generation { get; set; }

		string Name { get; }

		GenderType Gender { get; set; }

		RaceType Race { get; set; }

		// MM/DD/YYYY
		string DateOfBirth { get; set; }

		/// <summary>
		/// Stored as free text; this interface leaves parsing and unit handling to HeightUnits and
		/// WeightUnits users.
		/// </summary>
		string Height { get; set; }
		HeightUnits HeightUnits { get; set; }
		string Weight { get; set; }
		WeightUnits WeightUnits { get; set; }

		Guid PatientAgeGroup { get; set; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
}
