/*
 * Builds a workflow control from JSON, reading "max" and a "goals" array, and shows a Gauge in a
 * Grid. CreateView adds labels at once for goals with no ShowOnEvent and adds the others when the
 * template raises a custom event of the same name. Start, Stop and the label methods take event
 * times and turn them into seconds since the first start. The grid centres the gauge when loaded
 * and re-centres it horizontally on resize; Uninitialize detaches every handler it added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranor.eNet.Workflow.Controls.Helpers;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class MetricsControl : Control
    {
        private MetricsControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static MetricsControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new MetricsControl(controlToken, templateControl)
            {
                Max = controlToken.ParseInt("max"),
                Goals = controlToken.ParseArray("goals", Goal.FromJson)
            };
        }

        public int Max { get; set; }
        public List<Goal> Goals { get; set; }
        private Gauge _gauge;
        private Grid _grid;

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _grid = new Grid
            {
                Background = Helper.Get<Brush>("BackgroundBrush"),
                MinHeight = 300,
                ClipToBounds = true
            };

            _grid.Loaded += GridOnLoaded;
            _grid.SizeChanged += GridOnSizeChanged;

            _gauge = new Gauge(_grid)
            {
                MaxSeconds = Max
            };
            foreach (var goal in Goals)
            {
                if (string.IsNullOrEmpty(goal.ShowOnEvent))
                    AddGoalLabel(goal);
            }
            
            _gauge.AddToGrid();

            _templateControl.OnAddedCustomEvent += OnAddedCustomEvent;

            return FinalizeView(_grid);
        }

        private void OnAddedCustomEvent(string eventName)
        {
            foreach (var goal in Goals)
            {
                if (goal.ShowOnEvent == eventName)
                    AddGoalLabel(goal);
            }
        }

        private void AddGoalLabel(Goal goal)
        {
            // GoalSeconds keeps the smallest target seen so far: targets 300 then 200 leave 200,
            // and a later 400 changes nothing.
            if (_gauge.GoalSeconds == null || _gauge.GoalSeconds > goal.Target)
                _gauge.GoalSeconds = goal.Target;
            // When a goal's event fires again, its label is replaced rather than duplicated.
            if (goal.IsAdded)
                _gauge.UpdateLabel(goal.Label, goal.Target, Colors.DarkOrange);
            else
            {
                _gauge.AddLabel(goal.Label, goal.Target, Colors.DarkOrange);
                goal.IsAdded = true;
            }
        }

        private void GridOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _gauge.Move(new Point(_grid.ActualWidth / 2, _grid.ActualHeight / 2));
        }

        private void GridOnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // Only the horizontal position is corrected, so a downward shift made to fit labels is
            // kept.
            _gauge.Move(new Vector(args.NewSize.Width / 2 - _gauge.Center.X, 0));
        }

        private DateTime? _startTime;
        private DateTime? _stopTime;

        public void Start(DateTime eventCreatedTime)
        {
            // Only the first start counts; later calls do nothing.
            if (_startTime != null) return;
            _startTime = eventCreatedTime;
            _gauge.Start(_startTime.Value);
        }

        public void Stop(DateTime eventCreatedTime)
        {
            if (_startTime == null)
                return;

            // The first stop time is kept, so repeated stops freeze the gauge at the same value.
            if (_stopTime == null)
                _stopTime = eventCreatedTime;
            _gauge.Stop(_stopTime.Value);
        }
        
        public void AddLabel(string labelText, DateTime? labelTime)
        {
            // Without a start or a time the label sits at zero seconds; a time before the start
            // gives negative seconds, which Gauge.AddLabel ignores.
            var seconds = 0;
            if (_startTime != null && labelTime != null)
                seconds = (int)(labelTime.Value - _startTime.Value).TotalSeconds;
            _gauge.AddLabel(labelText, seconds);
        }
        
        public void UpdateLabel(string labelText, DateTime? labelTime)
        {
            var seconds = 0;
            if (_startTime != null && labelTime != null)
                seconds = (int)(labelTime.Value - _startTime.Value).TotalSeconds;
            // A negative result removes the old label and adds none.
            _gauge.UpdateLabel(labelText, seconds);
        }

        public void RemoveLabel(string labelText, DateTime? labelTime)
        {
            // Only the text is used, and the last label with that text is removed.
            _gauge.RemoveLabel(labelText);
        }

        public override void Uninitialize()
        {
            if (_grid != null)
            {
                _grid.Loaded -= GridOnLoaded;
                _grid.SizeChanged -= GridOnSizeChanged;
            }
            _templateControl.OnAddedCustomEvent -= OnAddedCustomEvent;
            _gauge.Uninitialize();
            _gauge = null;
            base.Uninitialize();
        }
    }
}
