/*
 * Base for JSON-configured lists of control names that apply one action to every named control on
 * a template. A subclass's static FromJson reads its own property into a new instance that holds
 * the names and the template control. Its Apply override then passes a fixed Action to the
 * protected Apply, which looks up each name and makes the matching control call.
 */
using System;
using System.Collections.Generic;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public abstract class ControlArray
	{
		protected enum Action
		{
			Disable,
			Enable,
			Hide,
			Show,
			StartBlinking,
			StopBlinking,
			ShowAndEnable
		}

		protected TemplateControl TemplateControl;
		protected List<string> ControlNames { get; set; }

		protected static T FromJson<T>(JToken parent, string propertyName, TemplateControl templateControl) where T : ControlArray, new()
		{
			var names = parent?.ParseArray<string>(propertyName);
			// When parent is null or ParseArray gives null, no instance is built and null is
			// returned, so callers must check before calling Apply.
			if (names == null)
				return null;

			return new T
			{
				ControlNames = names,
				TemplateControl = templateControl,
			};
		}

		public virtual void Apply()
		{
		}

		protected void Apply(Action actionType)
		{
			if (ControlNames == null)
				return;

			foreach (var containerName in ControlNames)
			{
				var control = TemplateControl.GetControl(containerName, ControlType.Undefined);
				// Names that the template cannot resolve are skipped without any warning.
				if (control == null)
					continue;

				switch (actionType)
				{
					case Action.Disable:
						control.Disable();
						break;

					case Action.Enable:
						control.Enable(true);
						break;

					case Action.Hide:
						control.Hide(true);
						break;

					case Action.Show:
						control.Show(true, true);
						break;
					case Action.StartBlinking:
						control.StartBlinking(true);
						break;
					case Action.StopBlinking:
						control.StopBlinking();
						break;

					// Enable runs before Show for each control.
					case Action.ShowAndEnable:
						control.Enable(true);
						control.Show(true, true);
						break;
				}
			}
		}
	}
}
