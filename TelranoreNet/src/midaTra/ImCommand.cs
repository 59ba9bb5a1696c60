using System.Collections.Generic;
using Telranor.Annotations;

namespace Telranor.eNet.midaTra
{
	/// <summary>
	/// command sent to the remote device to control the Zoom UI
	/// </summary>
	[UsedImplicitly]
	public class ImCommand
	{
		[UsedImplicitly]
		public ImCommandId Id {get; set;}

		[UsedImplicitly]
		public List<string> Arguments {get; set;}

		/// <summary>
		/// Arguments always starts as an empty list, never null.
		/// </summary>
		public ImCommand(ImCommandId id = ImCommandId.Undefined)
		{
			Id = id;
			Arguments = new List<string>();
		}
	}
}
