/*
 * Reads a flat JSON object that maps control names to values, then pushes each value into the
 * named control on the template. Unsupported values are dropped at parse time, and names that
 * cannot be applied are dropped at apply time, each with a warning instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using NLog;

namespace Telranor.eNet.Workflow.Controls.StartArguments
{
	public class SetControlValues
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public Dictionary<string, string> Entries { get; }

		protected SetControlValues(Dictionary<string, string> entries)
		{
			Entries = entries;
		}

		/// <summary>
		/// Parses a flat key/value object of control name to value (primitives only). Arrays,
		/// nulls and objects are logged and skipped.
		/// </summary>
		public static SetControlValues FromJson(JToken token)
		{
			// A non-object token or an empty object gives null, which Arguments treats as the
			// section being absent.
			if (!(token is JObject obj) || !obj.Properties().Any())
				return null;

			var entries = new Dictionary<string, string>();
			foreach (var property in obj.Properties())
			{
				switch (property.Value.Type)
				{
					case JTokenType.Array:
						_logger.Warn($"setControlValues: '{property.Name}' is an array; v1 supports single-value only, skipping");
						continue;
					case JTokenType.Null:
						_logger.Warn($"setControlValues: '{property.Name}' is null, skipping");
						continue;
					case JTokenType.Object:
						_logger.Warn($"setControlValues: '{property.Name}' is an object; expected primitive, skipping");
						continue;
				}

				// The JValue's ToString text is stored, so true becomes "True" and 5 becomes "5".
				entries[property.Name] = property.Value.ToString();
			}

			// If every property was skipped, null is returned, just as for an empty object.
			if (!entries.Any())
				return null;

			return new SetControlValues(entries);
		}

		/// <summary>
		/// Sets the named single-value controls on the open template to their given values
		/// through SetArgumentValue.
		/// </summary>
		public void Apply(TemplateControl templateControl)
		{
			foreach (var entry in Entries)
			{
				var control = templateControl.GetControl(entry.Key, ControlType.Undefined);
				if (control == null)
				{
					_logger.Warn($"setControlValues: control '{entry.Key}' not found, skipping");
					continue;
				}

				if (control is SingleValueControl single)
				{
					// The value goes through SetArgumentValue, not SetValue; for an edit box this
					// also runs its change handling.
					single.SetArgumentValue(entry.Value);
				}
				else
				{
					_logger.Warn($"setControlValues: control '{entry.Key}' is not a single-value control; skipping");
				}
			}
		}
	}
}
