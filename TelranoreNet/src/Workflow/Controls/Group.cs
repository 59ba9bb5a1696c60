/*
 * Provides a collapsible section of a case form, built from JSON: a title, initial collapsed and
 * wrap flags, an optional visibility rule and child controls. CreateView builds an Expander whose
 * header shows the title and a badge counting unopened controls, and whose content lays out each
 * child's view. Expanding or collapsing updates a hint in the header and stores the group's
 * collapsed state for the case as a local field value event; an existing record is updated, and
 * otherwise the event is added. The badge count is adjusted through UpdateBadgeLabel or recounted
 * by ResetNewItemBadge. Uninitialize detaches the handlers and cleans up the children.
 */
using Telranor.eNet.GD_WPF;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Controls.Helpers;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Telranor.eNet.Workflow.Controls
{
    public class Group
    {
        /// <summary>
        /// Hint appended to the header text while the group is collapsed; the leading space
        /// separates it from the title.
        /// </summary>
        private const string TAP_TO_EXPAND_TEXT = " (tap to expand)";

        private readonly TemplateControl _templateControl;

        /// <summary>
        /// A single event object per view, reused for every expand or collapse; only
        /// IsGroupCollapsed changes between uses.
        /// </summary>
        private FieldValueEvent _caseEvent;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Set by CreateView and null before it; IsGroupVisibleForUser and UpdateTitleParameter
        /// dereference it.
        /// </summary>
        public Expander Expander;
        private TextBlock _textBlock;
        private WrapPanel _wrapPanel;

        public string Title { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsWrapped { get; set; }
        public List<Control> Controls { get; set; }
        public VisibilityInfo VisibilityInfo { get; set; }
        
        /// <summary>
        /// Number of unopened controls shown in the badge.
        /// </summary>
        private int BadgeCount { get; set; }

        private NewItemBadge NewItemBadge { get; set; }

        public static Group FromJson(JToken groupToken, TemplateControl templateControl)
        {
            var group = new Group(templateControl)
            {
                Title = groupToken.ParseString("title"),
                IsCollapsed = groupToken.ParseBool("collapsed"),
                IsWrapped = groupToken.ParseBool("wrap"),
                Controls = groupToken.ParseArray("controls", Control.FromJson, templateControl),
                VisibilityInfo = VisibilityInfo.FromJson(groupToken, templateControl, "visibility")
            };
            // adding parent group to each control to prevent ending up with
            // complex design that carried parents from upper-nesting levels down to children
            group.Controls?.ForEach(c => c.ParentGroup = group);
            return group;
        }

        private Group(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public FrameworkElement CreateView(ScrollViewer scrollViewer)
        {
            _scrollViewer = scrollViewer;

            Expander = new Expander
            {
                Header = CreateHeader(),
                Content = CreateContent(),
                IsExpanded = !IsCollapsed,
                Style = Helper.Get<Style>("DefaultExpanderStyle"),
                HeaderTemplate = Helper.Get<DataTemplate>("ExpanderHeader"),
                Background = Helper.Get<Brush>("ButtonBrush"),
                Foreground = Helper.Get<Brush>("DefaultForegroundBrush")
            };
            // Applied only once the Expander exists, so the rule has an element to show or hide;
            // UpdateVisibility re-applies it later.
            VisibilityInfo?.ApplyTo(Expander);

            Expander.Collapsed += _expander_Collapsed;
            Expander.Expanded += _expander_Expanded;

            // Example: title "Vitals" gives field name "Vitals_group". Needs the template's Case
            // to be set when the view is built.
            _caseEvent = new FieldValueEvent()
            {
                GroupName = this.Title,
                FieldName = this.Title + "_group",
                CaseId = _templateControl.Case.Id,
                TypeId = EventTypeId.FieldValue,
                SubTypeId = EventSubTypeId.Add,
                IsLocalEvent = true
            };

            return Expander;
        }

        private async void _expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The hint is managed only when the title does not already contain it; otherwise the
            // header keeps the title as written.
            if (!IsTitleContainsTapToExpand())
            {
                _textBlock.Text = _textBlock.Text.Replace(TAP_TO_EXPAND_TEXT, string.Empty);
            }

            _caseEvent.IsGroupCollapsed = false;
            // When the state update returns less than 1, the event is added instead.
            if (await _templateControl.CaseService.UpdateGroupCollapsedState(_caseEvent) < 1)
            {
                await _templateControl.AddEventAsync(_caseEvent);
            }
        }

        private async void _expander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (!IsTitleContainsTapToExpand())
            {
                // RemoveParameters is applied again on collapse, while the expand path only strips
                // the hint.
                _textBlock.Text = ParameterHelper.RemoveParameters(_textBlock.Text + TAP_TO_EXPAND_TEXT);
            }
            _caseEvent.IsGroupCollapsed = true;
            if (await _templateControl.CaseService.UpdateGroupCollapsedState(_caseEvent) < 1)
            {
                await _templateControl.AddEventAsync(_caseEvent);
            }
        }

        private bool IsTitleContainsTapToExpand()
        {
            // Lower-casing the title makes the check ignore case; the hint is already lower case,
            // so for example "Notes (Tap To Expand)" matches.
            return Title.ToLower().Contains(TAP_TO_EXPAND_TEXT);
        }

        private UIElement CreateHeader()
        {
            _wrapPanel = new WrapPanel {Orientation = System.Windows.Controls.Orientation.Horizontal};

            _textBlock = new TextBlock
            {
                Text = ParameterHelper.RemoveParameters(Title),
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                Foreground = Helper.Get<Brush>("LightBlueTextBrush"),
                FontSize = 18,
                Margin = new Thickness(5)
            };
            // A collapsed group starts with the hint, unless its title already includes it.
            if (IsCollapsed && !IsTitleContainsTapToExpand())
            {
                _textBlock.Text += TAP_TO_EXPAND_TEXT;
            }

            this.NewItemBadge = new NewItemBadge();

            _wrapPanel.Children.Add(_textBlock);
            _wrapPanel.Children.Add(this.NewItemBadge);
            return _wrapPanel;
        }

        private UIElement CreateContent()
        {
            Panel panel;
            if (IsWrapped)
            {
                panel = new WrapPanel();
            }
            else
            {
                panel = new DockPanel {LastChildFill = false};
            }

            // Controls must be set here. Child views that come back null are skipped. Wrapped
            // groups give each item a wider right margin to space items in a row. The dock setting
            // only takes effect in the DockPanel case.
            for (int i = 0; i < Controls.Count; i++)
            {
                FrameworkElement innerControl = Controls[i].CreateView(IsWrapped);
                if (innerControl != null)
                {
                    if (IsWrapped)
                    {
                        innerControl.Margin = new Thickness(2, 2, 20, 2);
                    }
                    else
                    {
                        innerControl.Margin = new Thickness(2);
                    }
                    DockPanel.SetDock(innerControl, System.Windows.Controls.Dock.Top);
                    panel.Children.Add(innerControl);
                }
            }
            return new Border {Child = panel, Padding = new Thickness(2), Background = Helper.Get<Brush>("BorderBrush")};
        }

        /// <summary>
        /// Rebuilds the header from the raw Title on each call, so only this call's substitution is
        /// shown and earlier ones are lost. Example: Title "Bed {bed}" with ("{bed}", "4") shows
        /// "Bed 4 (tap to expand)" while collapsed.
        /// </summary>
        public void UpdateTitleParameter(string parameterName, string parameterValue)
        {
            if (!IsTitleContainsTapToExpand())
            {
                _textBlock.Text = (Title.Replace(parameterName, parameterValue) + (!Expander.IsExpanded ? TAP_TO_EXPAND_TEXT : ""));
            }
            else
            {
                _textBlock.Text =  Title.Replace(parameterName, parameterValue);
            }
        }

        public void UpdateBadgeLabel(bool isUnopened)
        {
            // Counts up for a newly unopened control and down otherwise. The badge itself is
            // updated only after CreateHeader has created it.
            BadgeCount = isUnopened ? ++BadgeCount : --BadgeCount;

            if (this.NewItemBadge != null)
            {
                this.NewItemBadge.NewItemCount = BadgeCount;
            }
        }
        
        public void UpdateBadgeLabel(int count)
        {
            BadgeCount = count;

            if (this.NewItemBadge != null)
            {
                this.NewItemBadge.NewItemCount = BadgeCount;
            }
        }

        /// <summary>
        /// Recounts from scratch over the visible children, replacing whatever the incremental
        /// UpdateBadgeLabel calls had accumulated. Nothing happens when Controls is null.
        /// </summary>
        public void ResetNewItemBadge()
        {
            if (Controls != null)
            {
                BadgeCount = 0;
                foreach ( Control c in Controls.Where( c => c.IsVisible ) )
                    if (c.IsUnopened)
                    {
                        BadgeCount++;
                    }

                if (this.NewItemBadge != null)
                {
                    this.NewItemBadge.NewItemCount = BadgeCount;
                }
            }
        }

        public bool IsGroupVisibleForUser()
        {
            // Both the expanded state and the template's on-screen check must hold, so a collapsed
            // group counts as not visible.
            return Expander.IsExpanded && _templateControl.IsControlVisibleForUser(Expander, _scrollViewer);
        }

        public void UpdateVisibility()
        {
            this.VisibilityInfo?.ReApply();
        }

        //Cleanup all required references to enable garbage collection.
        //All events must be explicitly unsubscribed
        //All child collection must be cleared.
        //All childs must be recursively cleaned up.
        //Any pertinent references should be nulled.
        public void Uninitialize()
        {
            if (Expander != null)
            {
                Expander.Collapsed -= _expander_Collapsed;
                Expander.Expanded -= _expander_Expanded;
            }

            if (_wrapPanel != null)
            {
                _wrapPanel.Children.Clear();
            }

            // Each child cleans up its own view and references.
            foreach (Control c in Controls)
            {
                c.Uninitialize();
            }

            _caseEvent = null;
            this.NewItemBadge = null;
            _scrollViewer = null;
        }
    }
}
