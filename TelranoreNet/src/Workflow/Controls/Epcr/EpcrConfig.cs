/*
 * Parses an ePCR configuration from JSON: a name, optional NEMSIS download settings holding an
 * agency id and agency state id, and a list of mappings from a field to a template control. Each
 * mapping may carry mapValues, an object whose property names are control values and whose values
 * are arrays of patterns. Each pattern becomes an anchored, case-insensitive regex tied to its
 * control value.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
	public class EpcrConfig
	{
		public string Name { get; set; }
		public EpcrDownloadConfig Download { get; set; }
		public List<EpcrFieldMapping> Mappings { get; set; }

		public static EpcrConfig FromJson(JToken token, TemplateControl tc)
		{
			if (token == null)
				return null;

			return new EpcrConfig
			{
				Name = token.ParseString("name"),
				Download = EpcrDownloadConfig.FromJson(token["download"]),
				Mappings = token["mappings"]?.Select(m => new EpcrFieldMapping
				{
					Field = m.ParseString("field"),
					Control = m.ParseString("control"),
					MapValues = ParseMapValues(m["mapValues"]),
				}).ToList() ?? new List<EpcrFieldMapping>(),
			};
		}

		private static List<EpcrValueMapping> ParseMapValues(JToken token)
		{
			// Anything other than a JSON object, including a missing mapValues, yields null rather
			// than an empty list.
			if (!(token is JObject obj))
				return null;

			var list = new List<EpcrValueMapping>();
			foreach (var prop in obj.Properties())
			{
				var patterns = prop.Value.ToObject<List<string>>();
				foreach (var p in patterns)
				{
					list.Add(new EpcrValueMapping
					{
						Pattern = new Regex(@"^" + p + "$", RegexOptions.IgnoreCase | RegexOptions.Compiled),
						ControlValue = prop.Name,
					});
				}
			}
			return list;
		}
	}

	public class EpcrDownloadConfig
	{
		public EpcrNemsisDownloadConfig Nemsis { get; set; }

		public static EpcrDownloadConfig FromJson(JToken token)
		{
			if (token == null)
				return null;

			return new EpcrDownloadConfig
			{
				Nemsis = EpcrNemsisDownloadConfig.FromJson(token["nemsis"]),
			};
		}
	}

	public class EpcrNemsisDownloadConfig
	{
		public string AgencyId { get; set; }
		public string AgencyStateId { get; set; }

		public static EpcrNemsisDownloadConfig FromJson(JToken token)
		{
			if (token == null)
				return null;

			return new EpcrNemsisDownloadConfig
			{
				AgencyId = token.ParseString("agencyId"),
				AgencyStateId = token.ParseString("agencyStateId"),
			};
		}
	}

	public class EpcrFieldMapping
	{
		public string Field { get; set; }
		public string Control { get; set; }
		public List<EpcrValueMapping> MapValues { get; set; }
	}

	public class EpcrValueMapping
	{
		public Regex Pattern { get; set; }
		public string ControlValue { get; set; }
	}
}
