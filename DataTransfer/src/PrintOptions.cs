/*
 * Holds one selected data record plus six independent boolean flags that callers set and read; it
 * has no behaviour of its own.
 */
namespace DataTransfer
{
	public class PrintOptions
	{
		public DtoDataRecord SelectedDtoDataRecord { get; set; }
		public bool Clinical { get; set; }
		public bool EventDetails { get; set; }
		public bool Tdr { get; set; }
		public bool Xml { get; set; }
		public bool Preamble { get; set; }
		public bool ErrorDetails { get; set; }
	}
}
