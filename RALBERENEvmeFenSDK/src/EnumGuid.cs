// Written for this build: the EnumGuid attribute and the helpers that read it were missing; an
// enum value keeps a fixed GUID through it (PatientAgeGroup, CaseType).
using System;
using System.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	/// Gives an enum value a GUID that stays fixed whatever its name or order.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EnumGuidAttribute : Attribute
	{
		public EnumGuidAttribute(string guid)
		{
			Guid = new Guid(guid);
		}

		public Guid Guid { get; }
	}

	/// <summary>
	/// The enum helpers that the SDK calls.
	/// </summary>
	internal static class EnumUtils
	{
		/// <summary>
		/// The value's EnumGuid, or Guid.Empty where it has none.
		/// </summary>
		public static Guid Guid<T>(T value) where T : struct
		{
			var field = typeof(T).GetField(value.ToString());
			var attribute = field == null ? null : (EnumGuidAttribute)Attribute.GetCustomAttribute(field, typeof(EnumGuidAttribute));
			return attribute == null ? System.Guid.Empty : attribute.Guid;
		}

		/// <summary>
		/// The value whose EnumGuid is the given one; the enum's default where none has it.
		/// </summary>
		public static T GetEnumFromGuid<T>(Guid guid) where T : struct
		{
			return Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(value => Guid(value) == guid);
		}

		/// <summary>
		/// The value that the text names, by name or by number.
		/// </summary>
		public static T ConvertToEnum<T>(string value) where T : struct
		{
			return (T)Enum.Parse(typeof(T), value, true);
		}

		/// <summary>
		/// The value's description, as the parser's enum helpers give it.
		/// </summary>
		public static string Description<T>(T value, System.Globalization.CultureInfo culture) where T : struct
		{
			return ((Enum)(object)value).Description(culture);
		}
	}
}
