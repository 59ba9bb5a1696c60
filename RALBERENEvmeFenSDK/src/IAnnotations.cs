/*
 * Declares a timestamped, titled text note that can be ordered and compared for equality, and a
 * collection of such notes read from and written to a .zol file.
 */
using System;
using RALBEREN.EvmeFen.Utils;
using System.Security.Cryptography;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public interface IAnnotation : IComparable<IAnnotation>, IEquatable<IAnnotation>
	{
		DateTime DateTime { get; set; }
		string Title { get; set; }
		string Text { get; set; }
	}

	//--------------------------------------------------------------------------
	public interface IAnnotations
	{
		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path

		/// <summary>
		/// Set as a whole array; this interface offers no way to add or remove single notes.
		/// </summary>
		IAnnotation[] Items { get; set; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
} // namespace RALBEREN.EvmeFen.SDK
