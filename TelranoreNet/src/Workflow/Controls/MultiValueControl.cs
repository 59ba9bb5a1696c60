/*
 * Serves as the base for controls whose value is a list of strings, and records a field value
 * event only when the list differs from the last recorded one. SetValues marks incoming values as
 * already recorded. CreateSetFieldEventIfRequired compares the subclass's GetValues with that
 * snapshot, element by element and in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telranor.Utilities;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public abstract class MultiValueControl : Control
    {
        private List<string> _previousValues;
        private List<string> _currentValues;

        protected MultiValueControl(JToken controlToken, TemplateControl templateControl) : base(controlToken,
            templateControl)
        {
        }

        protected override FrameworkElement FinalizeView(FrameworkElement view)
        {
            return base.FinalizeView(view);
        }

        protected async Task<bool> CreateSetFieldEventIfRequired(bool isDefault = false)
        {
            _currentValues = GetValues();
            // Order counts: ["1","2"] and ["2","1"] differ. Two null lists count as equal, while
            // null and an empty list differ.
            if (AreEqual(_currentValues, _previousValues))
            {
                return false;
            }

            // The snapshot is updated before the event is awaited, so a second call made while it
            // is pending sees no change.
            _previousValues = _currentValues;
            await CreateFieldValueEvent(_currentValues, isDefault);
            return true;
        }

        //Format used in notification content.
        public override string GetValue()
        {
            // Joins the values returned by GetValues with commas.
            return Conversion.ListToString(GetValues(), ",");
        }

        public override void SetValues(List<string> values)
        {
            _previousValues = values;
            _currentValues = values;
        }

        protected abstract List<string> GetValues();

        private bool AreEqual(List<string> list1, List<string> list2)
        {
            if (list1?.Count != list2?.Count)
            {
                return false;
            }

            for (int i = 0; i < list1?.Count; i++)
            {
                if (list1[i] != list2[i])
                {
                    return false;
                }
            }

            return true;
        }

    }
}
