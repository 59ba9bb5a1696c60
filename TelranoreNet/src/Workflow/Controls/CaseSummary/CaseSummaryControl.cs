/*
 * Edit box whose text is computed rather than typed: EvaluateExpression sets CaseSummaryText and
 * the TextBox from either an AI-generated narrative or the configured expression. When the AI demo
 * setting is on, it collects the current values of the other template controls into a
 * name-to-value map and asks the template control for a narrative. An empty narrative or an
 * exception falls back to the expression parser. CreateView must run before EvaluateExpression,
 * because the result is written into the TextBox that the base view creates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Controls.EditBox;
using Telranor.eNet.Workflow.Service;
using NLog;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.CaseSummary
{
	public class CaseSummaryControl : EditBoxControlBase, IEditBoxControl
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		public bool EvaluateOnDemand => _evaluateOnDemand;
		public string CaseSummaryText { get; set; }
		public string Expression { get; }

		public CaseSummaryControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
		{
			Type = ControlType.CaseSummary;
			Name = controlToken.ParseString("name");
			Expression = controlToken.ParseString("expression");
			// A missing or unparsable evaluateOnDemandOnly value leaves the flag false, because
			// TryParse writes false when it fails.
			bool.TryParse(controlToken.ParseString("evaluateOnDemandOnly"), out _evaluateOnDemand);
		}

		public override FrameworkElement CreateView(bool isWrapped = false)
		{
			var label = CreateLabel();
			var _ = base.CreateView(isWrapped); // The return value is the TextBox, which we are not using in this case.
			var grid = CreateLabelRow(label, TextBox, isWrapped);
			FinalizeView(grid);
			return View;
		}

		public async Task EvaluateExpression()
		{
			if (Globals.Settings.General.EnableAiDemoMode)
			{
				try
				{
					var aiNarrative = await GenerateNarrativeUsingAi();
					CaseSummaryText = string.IsNullOrEmpty(aiNarrative) ? EvaluateExpressionFallback() : aiNarrative;
				}
				catch (System.Exception e)
				{
					_logger.Error(e, "AI case summary generation failed; falling back to expression");
					CaseSummaryText = EvaluateExpressionFallback();
				}
			}
			else
			{
				CaseSummaryText = EvaluateExpressionFallback();
			}

			TextBox.Text = CaseSummaryText;
		}

		private string EvaluateExpressionFallback()
		{
			try
			{
				var expressionParser = new ExpressionParser(Expression, _templateControl.CaseType, _templateControl);
				return expressionParser.GetValue();
			}
			catch (System.Exception e)
			{
				_logger.Error(e, "Case summary expression evaluation failed");
				// A failed evaluation produces an empty summary, so the text box is cleared and
				// the exception does not reach the caller.
				return string.Empty;
			}
		}

		private async Task<string> GenerateNarrativeUsingAi()
		{
			var templateValues = new Dictionary<string, string>();
			foreach (var control in _templateControl.GetControls(true, true))
			{
				var value = control.GetValue();
				// Empty values, the literal "False", and summary and team controls are left out,
				// so the summary's own text is never sent back as input.
				if (string.IsNullOrEmpty(value) || value == "False" || control.Type == ControlType.CaseSummary || control.Type == ControlType.Team)
					continue;

				// If two controls share a name, the value seen last is kept.
				templateValues[control.Name] = value;
			}

			return await _templateControl.GenerateNarrative(templateValues);
		}

		private readonly bool _evaluateOnDemand = false;
	}
}
