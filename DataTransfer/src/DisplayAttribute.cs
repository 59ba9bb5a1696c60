/*
 * Holds one labelled value for display, grouped by a section name and an integer position; the
 * two-argument constructor places it in the "Event Details" section at position 0.
 */
namespace DataTransfer
{
	public class DisplayAttribute
	{
		public string Section { get; set; }
		public int Position { get; set; }
		public string DislplayLabel { get; set; }
		public string DislplayValue { get; set; }

		public DisplayAttribute(string label, string val)
		{
			Section = "Event Details";
			Position = 0;
			DislplayLabel = label;
			DislplayValue = val;
		}

		public DisplayAttribute(string section, int position, string label, string val)
		{
			Section = section;
			Position = position;
			DislplayLabel = label;
			DislplayValue = val;
		}
	}
}
