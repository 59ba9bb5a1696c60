/*
 * View model for one dashboard card, built from a Dtos.Card and refreshed by later DTOs through
 * Update. Update merges incoming dynamic properties, recomputes ETA columns and reapplies display
 * settings from Globals.Settings.Dashboard. The card also listens to the settings' change
 * delegates until Unsubscribe, so it restyles while open. Arrival times become minute counts, and
 * a DispatcherTimer refreshes them just after each minute boundary. Bindings learn of changes
 * through PropertyChanged, with DynamicProperties replaced by a copy so one notification covers
 * the whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Telranor.eNet.Dashboard.Dtos;
using Telranor.eNet.Dashboard.Cards;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.Utilities;

namespace Telranor.eNet.Dashboard.ViewModels
{
    public class Card : INotifyPropertyChanged
    {
        /// <summary>
        /// Prefers CaseId: with CaseId 7 and MessageId 3 it yields 7, and it is null only when both
        /// are null.
        /// </summary>
        public int? CaseOrMessageId => CaseId ?? MessageId;
        public int? CaseId { get; set; }
        public int? MessageId { get; set; }
        /// <summary>
        /// True whenever CaseId is set, even if MessageId is set as well.
        /// </summary>
        public bool IsCaseCard { get { return CaseId.HasValue;  } }
        private DateTime _createdTime;
        public DateTime CreatedTime 
        {
            get => _createdTime;
            set
            {
                if (_createdTime != value)
                {
                    _createdTime = value;
                    OnPropertyChanged(nameof(CreatedTime));
                }
            }
        }

        private Priority _priority;
        public Priority Priority
        {
            get => _priority;
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged(nameof(Priority));
                }
            }
        }

        /// <summary>
        /// The setter compares references, so editing this dictionary in place raises nothing;
        /// notification comes from assigning a new copy, as UpdateDynamicProperty and
        /// UpdateDynamicProperties do.
        /// </summary>
        private Dictionary<string, object> _dynamicProperties = new Dictionary<string, object>();
        public Dictionary<string, object> DynamicProperties
        { 
            get => _dynamicProperties;
            set
            {
                if (_dynamicProperties != value)
                {
                    _dynamicProperties = value;
                    OnPropertyChanged(nameof(DynamicProperties));
                }
            }
        }

        /// <summary>
        /// Copies, sets the key (adding it when absent) and assigns the copy, giving one
        /// PropertyChanged for DynamicProperties.
        /// </summary>
        public void UpdateDynamicProperty(string name, object value)
        {
            var newDynamicProperties = new Dictionary<string, object>(DynamicProperties);
            newDynamicProperties[name] = value;
            DynamicProperties = newDynamicProperties;
        }

        /// <summary>
        /// Contents stay the same and only the reference changes, which is enough to raise
        /// PropertyChanged after in-place edits made by Update and the ETA refresh.
        /// </summary>
        public void UpdateDynamicProperties()
        {
            var newDynamicProperties = new Dictionary<string, object>(DynamicProperties);
            DynamicProperties = newDynamicProperties;
        }

        private string _etaText;
        public string EtaText
        {
            get => _etaText;
            set
            {
                // SortableEta is derived before the text is stored, and only SortableEta raises
                // PropertyChanged here.
                if (_etaText != value)
                {
                    SortableEta = EtaTextToSortableEta(value);
                    _etaText = value;
                }
            }
        }

        private int _sortableEta;
        public int SortableEta
        {
            get => _sortableEta;
            set
            {
                if (_sortableEta != value)
                {
                    _sortableEta = value;
                    OnPropertyChanged(nameof(SortableEta));
                }
            }
        }

        /// <summary>
        /// Maps ETA text to a sort number after trailing question marks are trimmed: "12?" gives
        /// 12, "✔" gives int.MinValue, the lowest possible value, and "&lt;1" gives 0. "--", "",
        /// null or a lone "?" give int.MaxValue. Any other text goes to Conversion.StringToInt with
        /// int.MaxValue as the fallback argument.
        /// </summary>
        private int EtaTextToSortableEta(string etaText)
        {
            etaText = etaText?.TrimEnd('?');

            switch (etaText)
            {
                case "✔":
                    return int.MinValue;
                case "<1":
                    return 0;
                case "--":
                case "":
                case null:
                    return int.MaxValue;
                default:
                    return Conversion.StringToInt(etaText, int.MaxValue);
            }
        }

        private string _headerFontFamily;
        public string HeaderFontFamily
        {
            get => _headerFontFamily;
            set
            {
                if (_headerFontFamily != value)
                {
                    _headerFontFamily = value;
                    OnPropertyChanged(nameof(HeaderFontFamily));
                }
            }
        }

        private int _headerFontSize;
        public int HeaderFontSize
        {
            get => _headerFontSize;
            set
            {
                if (_headerFontSize != value)
                {
                    _headerFontSize = value;
                    OnPropertyChanged(nameof(HeaderFontSize));
                }
            }
        }

        private string _headerFontWeight;
        public string HeaderFontWeight
        {
            get => _headerFontWeight;
            set
            {
                if (_headerFontWeight != value)
                {
                    _headerFontWeight = value;
                    OnPropertyChanged(nameof(HeaderFontWeight));
                }
            }
        }

        private string _headerFontColor;
        public string HeaderFontColor
        {
            get => _headerFontColor;
            set
            {
                if (_headerFontColor != value)
                {
                    _headerFontColor = value;
                    OnPropertyChanged(nameof(HeaderFontColor));
                }
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when its value differs, so reapplying unchanged
        /// settings notifies nothing; bold maps to the strings Bold and Normal used as a font
        /// weight.
        /// </summary>
        private void UpdateHeaderFont(string name, int size, bool isBold, string color)
        {
            HeaderFontFamily = name;
            HeaderFontSize = size;
            HeaderFontWeight = isBold ? "Bold" : "Normal";
            HeaderFontColor = color;
        }

        private string _contentFontFamily;
        public string ContentFontFamily
        {
            get => _contentFontFamily;
            set
            {
                if (_contentFontFamily != value)
                {
                    _contentFontFamily = value;
                    OnPropertyChanged(nameof(ContentFontFamily));
                }
            }
        }

        private int _contentFontSize;
        public int ContentFontSize
        {
            get => _contentFontSize;
            set
            {
                if (_contentFontSize != value)
                {
                    _contentFontSize = value;
                    OnPropertyChanged(nameof(ContentFontSize));
                }
            }
        }

        private string _contentFontWeight;
        public string ContentFontWeight
        {
            get => _contentFontWeight;
            set
            {
                if (_contentFontWeight != value)
                {
                    _contentFontWeight = value;
                    OnPropertyChanged(nameof(ContentFontWeight));
                }
            }
        }

        private bool _isContentFontColorDeterminedByPriority;
        public bool IsContentFontColorDeterminedByPriority
        {
            get => _isContentFontColorDeterminedByPriority;
            set
            {
                if (_isContentFontColorDeterminedByPriority != value)
                {
                    _isContentFontColorDeterminedByPriority = value;
                    OnPropertyChanged(nameof(IsContentFontColorDeterminedByPriority));
                }
            }
        }

        private string _contentFontColor;
        public string ContentFontColor
        {
            get => _contentFontColor;
            set
            {
                if (_contentFontColor != value)
                {
                    _contentFontColor = value;
                    OnPropertyChanged(nameof(ContentFontColor));
                }
            }
        }

        private string _contentBackgroundColor;
        public string ContentBackgroundColor
        {
            // An empty or null stored colour falls back to the application resource keyed
            // ButtonBrush, read with as string, so a resource that is not a string yields null.
            get => !string.IsNullOrEmpty(_contentBackgroundColor) ? _contentBackgroundColor : System.Windows.Application.Current.Resources["ButtonBrush"] as string;
            set
            {
                if (_contentBackgroundColor != value)
                {
                    _contentBackgroundColor = value;
                    OnPropertyChanged(nameof(ContentBackgroundColor));
                }
            }
        }

        private void UpdateContentFont(string name, int size, bool isBold, string fontColor, string backgroundColor)
        {
            ContentFontFamily = name;
            ContentFontSize = size;
            ContentFontWeight = isBold ? "Bold" : "Normal";
            ContentFontColor = fontColor;
            ContentBackgroundColor = backgroundColor;
        }

        private string _highlightColor;
        public string HighlightColor
        {
            get => _highlightColor;
            set
            {
                if (_highlightColor != value)
                {
                    _highlightColor = value;
                    OnPropertyChanged(nameof(HighlightColor));
                }
            }
        }

        private float _highlightOpacity;
        public float HighlightOpacity
        {
            get => _highlightOpacity;
            set
            {
                if (_highlightOpacity != value)
                {
                    _highlightOpacity = value;
                    OnPropertyChanged(nameof(HighlightOpacity));
                }
            }
        }

        /// <summary>
        /// Turns a percentage into a 0-to-1 opacity: 40 becomes 0.4f and 100 becomes 1.0f.
        /// </summary>
        private void UpdateHighlight(string color, int opacityPercentage)
        {
            HighlightColor = color;
            HighlightOpacity = (float)(opacityPercentage / 100.0);
        }

        /// <summary>
        /// Refreshes ETA columns near each minute change; it is stopped and rescheduled on every
        /// ETA recomputation.
        /// </summary>
        private readonly DispatcherTimer _etaUpdateTimer;

        public Card(Dtos.Card card)
        {
            // These handlers stay until Unsubscribe, which the dashboard calls when it removes the
            // card.
            Globals.Settings.Dashboard.HeaderFontNameChanged                                += OnHeaderFontNameChanged;
            Globals.Settings.Dashboard.HeaderFontSizeChanged                                += OnHeaderFontSizeChanged;
            Globals.Settings.Dashboard.IsHeaderFontBoldChanged                              += OnIsHeaderFontBoldChanged;
            Globals.Settings.Dashboard.HeaderFontColorChanged                               += OnHeaderFontColorChanged;
            Globals.Settings.Dashboard.ContentFontNameChanged                               += OnContentFontNameChanged;
            Globals.Settings.Dashboard.ContentFontSizeChanged                               += OnContentFontSizeChanged;
            Globals.Settings.Dashboard.IsFontBoldChanged                                    += OnIsFontBoldChanged;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged        += OnIsContentFontColorDeterminedByPriorityChanged;
            Globals.Settings.Dashboard.ContentFontColorChanged                              += OnContentFontColorChanged;
            Globals.Settings.Dashboard.ContentBackgroundColorChanged                        += OnContentBackgroundColorChanged;
            Globals.Settings.Dashboard.HighlightColorChanged                                += OnHighlightColorChanged;
            Globals.Settings.Dashboard.HighlightOpacityPercentageChanged                    += OnHighlightOpacityPercentageChanged;

            // Created before Update, which can schedule this timer through
            // UpdateDynamicEtaProperties and would fail on a null timer if the order were swapped.
            _etaUpdateTimer = new DispatcherTimer();
            _etaUpdateTimer.Tick += OnEtaTimerTick;

            Update(card);
        }

        /// <summary>
        /// Each handler copies one changed setting onto the card, and a value equal to the current
        /// one raises nothing.
        /// </summary>
        private void OnHeaderFontNameChanged(string name) => HeaderFontFamily = name;
        private void OnHeaderFontSizeChanged(int size) => HeaderFontSize = size;
        private void OnIsHeaderFontBoldChanged(bool isBold) => HeaderFontWeight = isBold ? "Bold" : "Normal";
        private void OnHeaderFontColorChanged(string color) => HeaderFontColor = color;
        private void OnContentFontNameChanged(string name) => ContentFontFamily = name;
        private void OnContentFontSizeChanged(int size) => ContentFontSize = size;
        private void OnIsFontBoldChanged(bool isBold) => ContentFontWeight = isBold ? "Bold" : "Normal";
        private void OnIsContentFontColorDeterminedByPriorityChanged(bool isDeterminedByPriority) => IsContentFontColorDeterminedByPriority = isDeterminedByPriority;
        private void OnContentFontColorChanged(string color) => ContentFontColor = color;
        private void OnContentBackgroundColorChanged(string color) => ContentBackgroundColor = color;
        private void OnHighlightColorChanged(string color) => HighlightColor = color;
        /// <summary>
        /// A percentage of 25 becomes an opacity of 0.25.
        /// </summary>
        private void OnHighlightOpacityPercentageChanged(int opacity) => HighlightOpacity = (float)(opacity / 100.0);

        /// <summary>
        /// Detaches the twelve settings handlers attached in the constructor, so a removed card is
        /// no longer held or changed by Globals.Settings.Dashboard.
        /// </summary>
        public void Unsubscribe()
        {
            Globals.Settings.Dashboard.HeaderFontNameChanged                                -= OnHeaderFontNameChanged;
            Globals.Settings.Dashboard.HeaderFontSizeChanged                                -= OnHeaderFontSizeChanged;
            Globals.Settings.Dashboard.IsHeaderFontBoldChanged                              -= OnIsHeaderFontBoldChanged;
            Globals.Settings.Dashboard.HeaderFontColorChanged                               -= OnHeaderFontColorChanged;
            Globals.Settings.Dashboard.ContentFontNameChanged                               -= OnContentFontNameChanged;
            Globals.Settings.Dashboard.ContentFontSizeChanged                               -= OnContentFontSizeChanged;
            Globals.Settings.Dashboard.IsFontBoldChanged                                    -= OnIsFontBoldChanged;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriorityChanged        -= OnIsContentFontColorDeterminedByPriorityChanged;
            Globals.Settings.Dashboard.ContentFontColorChanged                              -= OnContentFontColorChanged;
            Globals.Settings.Dashboard.ContentBackgroundColorChanged                        -= OnContentBackgroundColorChanged;
            Globals.Settings.Dashboard.HighlightColorChanged                                -= OnHighlightColorChanged;
            Globals.Settings.Dashboard.HighlightOpacityPercentageChanged                    -= OnHighlightOpacityPercentageChanged;
        }

        /// <summary>
        /// IDs are always overwritten, even with null, while CreatedTime and Priority change only
        /// when the DTO carries non-default values, so a partial DTO keeps the earlier ones.
        /// Display settings are read again from Globals.Settings.Dashboard on every call.
        /// </summary>
        public void Update(Dtos.Card card)
        {
            CaseId = card.CaseId;
            MessageId = card.MessageId;

            if (card.CreatedTime != default)
            {
                CreatedTime = card.CreatedTime;
            }

            if (card.Priority != default)
            {
                Priority = card.Priority;
            }

            var updated = false;

            // When the DTO has a non-null subject and an ambulance entry and
            // AppendSubjectToAmbulance is on, the subject is joined onto the DTO's ambulance text
            // and written into this card's dictionary under the ambulance key.
            if (card.DynamicProperties != null &&
                card.DynamicProperties.TryGetValue(Column.MESSAGE_SUBJECT_PROPERTY_NAME, out object value) &&
                value != null &&
                Globals.Settings.Dashboard.AppendSubjectToAmbulance)
            {
                var messageSubject = value as string;

                if (card.DynamicProperties.TryGetValue(Column.AMBULANCE_PROPERTY_NAME, out object ambulanceValue))
                {
                    var ambulance = ambulanceValue as string;

                    // The separator is added only when there is ambulance text: "A12" with subject
                    // "Fall" gives "A12 - Fall", while an empty or null ambulance gives just
                    // "Fall".
                    if (!string.IsNullOrEmpty(ambulance))
                    {
                        ambulance += " - ";
                    }

                    ambulance += messageSubject;
                    DynamicProperties[Column.AMBULANCE_PROPERTY_NAME] = ambulance;
                    updated = true;
                }
            }

            if (card.DynamicProperties != null)
            {
                foreach (var property in card.DynamicProperties)
                {
                    // Once EtaText holds the check mark, incoming legacy ETA values are not copied
                    // in, leaving the stored value in place.
                    if (_etaText == "✔" && property.Key == Column.LEGACY_ETA_PROPERTY_NAME)
                    {
                        continue;
                    }

                    // Merges key by key, so keys missing from the DTO keep their current values.
                    DynamicProperties.Upsert(property.Key, property.Value);
                }

                // Recomputed after the merge so new or changed arrival times are used, and the
                // refresh timer is rescheduled from them.
                UpdateDynamicEtaProperties();
                updated = true;
            }

            // A single copy-and-assign after all in-place edits raises one DynamicProperties
            // notification.
            if (updated)
            {
                UpdateDynamicProperties();
            }

            UpdateHeaderFont(
                Globals.Settings.Dashboard.HeaderFontName, 
                Globals.Settings.Dashboard.HeaderFontSize, 
                Globals.Settings.Dashboard.IsHeaderFontBold, 
                Globals.Settings.Dashboard.HeaderFontColor);
            UpdateContentFont(
                Globals.Settings.Dashboard.ContentFontName,
                Globals.Settings.Dashboard.ContentFontSize, 
                Globals.Settings.Dashboard.IsContentFontBold, 
                Globals.Settings.Dashboard.ContentFontColor,
                Globals.Settings.Dashboard.ContentBackgroundColor);
            UpdateHighlight(
                Globals.Settings.Dashboard.HighlightColor,
                Globals.Settings.Dashboard.HighlightOpacityPercentage);
        }

        private void UpdateDynamicEtaProperties()
        {
            // Matching entries are copied into a list first because the loop writes to
            // DynamicProperties, and changing a Dictionary while enumerating it throws.
            var arrivalTimeProperties = new List<KeyValuePair<string, object>>(DynamicProperties.Where(p => p.Key.EndsWith(Column.ETA_ARRIVAL_TIME_SUFFIX)));
            // Smallest seconds-until-next-minute among arrivals at least a minute away; it stays
            // null when there are none, which leaves the timer stopped.
            int? secondsUntilNextMinuteChange = null;
            // Reset so the minimum below reflects only current arrival times; with no parsable
            // time it stays int.MaxValue.
            SortableEta = int.MaxValue;

            foreach (var property in arrivalTimeProperties)
            {
                // For a key made of a base name plus the arrival-time suffix, the minutes text is
                // written under the base name plus the minutes suffix.
                var name = property.Key.Replace(Column.ETA_ARRIVAL_TIME_SUFFIX, "");
                var etaName = name + Column.ETA_IN_MINUTES_SUFFIX;
                // Stays "?" when there is neither a parsable time nor a non-null value under the
                // base name, including when the base key is absent.
                var etaText = "?";

                if (property.Value != null && DateTime.TryParse(property.Value.ToString(), out DateTime arrivalTime))
                {
                    var etaSpan = arrivalTime - DateTime.UtcNow;
                    // The cast truncates toward zero: an arrival 12 minutes 30 seconds away gives
                    // 12, one 40 seconds away gives 0 and shows "<1", and one 3.5 minutes past
                    // gives -3, which still lowers SortableEta.
                    var etaMinutes = (int)etaSpan.TotalMinutes;
                    etaText = etaMinutes >= 1 ? etaMinutes.ToString() : "<1";
                    SortableEta = Math.Min(etaMinutes, SortableEta);

                    if (etaSpan.TotalMinutes >= 1)
                    {
                        // Seconds is the 0 to 59 seconds part of the span, not the total: with
                        // 12:30 remaining it is 30, the time until the display should drop to 11.
                        var secondsUntilNextChange = etaSpan.Seconds;
                        secondsUntilNextMinuteChange = secondsUntilNextMinuteChange.HasValue ?
                            Math.Min(secondsUntilNextMinuteChange.Value, secondsUntilNextChange) : 
                            secondsUntilNextChange;
                    }
                }
                else if (DynamicProperties.TryGetValue(name, out object baseValue) && baseValue != null)
                {
                    etaText = baseValue.ToString();
                }

                DynamicProperties[etaName] = etaText;
            }

            ScheduleNextEtaRefresh(secondsUntilNextMinuteChange);
        }

        private void ScheduleNextEtaRefresh(int? secondsUntilNextMinuteChange)
        {
            // Stopped first so at most one refresh is pending; with no arrival a minute or more
            // away the timer stays off.
            _etaUpdateTimer.Stop();

            if (!secondsUntilNextMinuteChange.HasValue)
            {
                return;
            }

            // One extra second lands the tick just past the minute boundary, so the minutes have
            // already dropped: 30 seconds left schedules a tick after 31 seconds, and 0 schedules
            // one after 1 second.
            var interval = TimeSpan.FromSeconds(secondsUntilNextMinuteChange.Value + 1);

            _etaUpdateTimer.Interval = interval;
            _etaUpdateTimer.Start();
        }

        private void OnEtaTimerTick(object sender, EventArgs e)
        {
            // Recomputes ETA text, which also reschedules the timer, then swaps in a copy so
            // bindings see the new values.
            UpdateDynamicEtaProperties();
            UpdateDynamicProperties();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
