/*
 * Card layout parsed by Json.NET: an ordered column list that CardService turns into grid columns
 * by index, plus empty-dashboard text.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telranor.eNet.Dashboard.Cards
{
	public class DashboardConfig
	{
		public List<Column> Columns = new List<Column>();
		public string NoCardsText { get; set; } = "No Pending Trips";

		public static DashboardConfig Deserialize(string jsonString)
		{
			return JsonConvert.DeserializeObject<DashboardConfig>(jsonString);
		}

		public Column GetColumn(string propertyName)
		{
			return Columns.FirstOrDefault(c => c.PropertyName == propertyName);
		}

		public Column GetPropertyColumn(string propertyName)
		{
			// Matches dotted names, so Agency finds Agency.Name; the first match or null is
			// returned.
			return Columns.FirstOrDefault(c => c.PropertyName.StartsWith($"{propertyName}."));
		}
	}
}
