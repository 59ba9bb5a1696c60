using System.ComponentModel;

namespace GDUtilities
{
	/// <summary>
	/// Summary description for ListItem with java like usage
	/// </summary>
	public class ListItem
	{
        [Bindable(true)]
		public string key { get; set; }    // read/write
        [Bindable(true)]
		public string value { get; set; }  // read/write

		public ListItem ( string key, string value )
		{
			this.key = key; 
			this.value = value;
		}
		/// <summary>
		/// Bound lists display value, not key.
		/// </summary>
		public override string  ToString() //Using override keyword to override inheritted generic ToString method
		{
			return this.value;
		}
	}
}
