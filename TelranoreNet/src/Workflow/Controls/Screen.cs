/*
 * Builds a screen from JSON-parsed groups and floating controls and turns them into a two-row WPF
 * grid. The scrollable groups fill the top row, and the floating controls sit in the bottom row at
 * their natural height. When the view is built, each group's expander state is restored from the
 * case's events. While the case window is active, vertical scrolling checks the controls in
 * expanded groups and marks the ones the user can now see as opened, event list items included.
 * Uninitialize tears down groups and controls, detaches the scroll handler and clears the template
 * control reference.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Screen
    {
        private TemplateControl _templateControl;
        private CaseWindowScrollViewer _scrollViewer;

        public string Title { get; set; }
        public List<Group> Groups { get; set; }
        public List<Control> Controls { get; set; }

        /// <summary>
        /// A null token returns null; groups and controls are each parsed element by element
        /// through their own FromJson.
        /// </summary>
        public static Screen FromJson(JToken screenToken, TemplateControl templateControl)
        {
            if(screenToken == null)
            {
                return null;
            }
            return new Screen(templateControl)
            {
                Title = screenToken.ParseString("title"),
                Groups = screenToken.ParseArray("groups", Group.FromJson, templateControl),
                Controls = screenToken.ParseArray("controls", Control.FromJson, templateControl)
            };
        }

        public Screen(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public UIElement CreateView()
        {
            var screenGrid = new Grid();
            // Row 0 is star-sized so the group area takes all remaining height and scrolls, while
            // the Auto row 1 keeps the floating controls below it at their own height.
            screenGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star)});
            screenGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)});
            AppendGroups(screenGrid);
            AppendFloatingControls(screenGrid); 
            return screenGrid;
        }

        private void AppendGroups(Grid screenGrid)
        {
            var groupsView = CreateGroupView();
            Grid.SetRow(groupsView, 0);
            screenGrid.Children.Add(groupsView);
        }

        private void AppendFloatingControls(Grid screenGrid)
        {
            // Every floating control goes into a dock panel in grid row 1, and they are added last-to-first.
            var floatingPanel = new DockPanel {LastChildFill = false};
            Grid.SetRow(floatingPanel, 1);
            screenGrid.Children.Add(floatingPanel);
            // With Dock.Bottom, each later child stacks above the earlier ones, so adding in
            // reverse keeps list order top-down: for [A, B, C], C takes the very bottom, B sits
            // above it and A is on top.
            for(int i = Controls.Count -1; i >=0; i--)
            {
                var floatingControlView = Controls[i].CreateView();
                DockPanel.SetDock(floatingControlView, System.Windows.Controls.Dock.Bottom);
                floatingPanel.Children.Add(floatingControlView);
            }
        }

        private UIElement CreateGroupView()
        {
            // LastChildFill is off so the last group keeps its own height instead of stretching;
            // groups docked Top in list order stack from the top down.
            var groupsPanel = new DockPanel {LastChildFill = false};
            _scrollViewer = new CaseWindowScrollViewer
            {
                Content = groupsPanel,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Template = Helper.Get<ControlTemplate>("DefaultScrollViewerTemplate")
            };
            foreach (var group in Groups)
            {
                var groupView = group.CreateView(_scrollViewer);
                groupView.Margin = new Thickness(2);
                DockPanel.SetDock(groupView, System.Windows.Controls.Dock.Top);
                groupsPanel.Children.Add(groupView);
            }
            // Runs after all groups are added, so the expander states set from case events replace
            // whatever state the views were built with.
            CollapseGroupIfItWasCollapsedLastTime();

            _scrollViewer.ScrollChanged += CaseWindowScrollViewer_ScrollChanged;

            return _scrollViewer;
        }

        private void CaseWindowScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires for extent, viewport and horizontal changes; only a real
            // vertical scroll in the active case window triggers the visibility checks.
            if (_templateControl.CaseWindow.IsActive == false || e.VerticalChange == 0)
            {
                return;
            }

            foreach (var group in Groups)
            {
                if (group.Expander.IsExpanded)
                {
                    foreach (var control in group.Controls)
                    {
                        if (control is EventControl ec)
                        {
                            if (ec.EventList?.Events != null)
                            {
                                foreach (var eli in ec.EventList?.Events)
                                {
                                    // ItemIsBeingViewed is called only for event items not yet
                                    // opened whose view lies within the scroll viewer's visible
                                    // area.
                                    if (!eli.IsOpened && _templateControl.IsControlVisibleForUser(eli.View, _scrollViewer))
                                    {
                                        eli.ItemIsBeingViewed();
                                    }
                                }
                            }
                        }
                        // This check runs for every control in an expanded group, event controls
                        // included, after their items have been handled.
                        if (control.IsUnopened && _templateControl.IsControlVisibleForUser(control.View, _scrollViewer))
                        {
                            control.SetIsUnopened(false);
                        }
                    }
                }
            }
        }

        private void CollapseGroupIfItWasCollapsedLastTime()
        {
            foreach (var group in Groups)
            {
                // The first case event whose GroupName equals the group title decides; a null
                // IsGroupCollapsed counts as not collapsed, so the group expands. Groups with no
                // matching event keep their current state.
                foreach(var caseEvent in _templateControl.Case.Events)
                {
                    if (caseEvent.GroupName == group.Title)
                    {
                        group.Expander.IsExpanded = !caseEvent.IsGroupCollapsed.GetValueOrDefault(false);
                        break;
                    }
                }
            }
        }
        public void Uninitialize()
        {
            foreach (var group in Groups)
            {
                group.Uninitialize();
            }
            foreach (var control in Controls)
            {
                control.Uninitialize();
            }
            // Only the floating controls list is cleared; Groups stays populated after its members
            // are uninitialized.
            Controls.Clear();
            _templateControl = null;
            // The scroll viewer exists only if CreateView ran, so the handler is detached only in
            // that case.
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= CaseWindowScrollViewer_ScrollChanged;
                _scrollViewer = null;
            }
        }
    }
}
