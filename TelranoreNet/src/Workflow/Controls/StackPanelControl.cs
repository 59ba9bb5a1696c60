/*
 * A container control parsed from JSON that holds child controls and lays out their views in a WPF
 * UniformGrid. Orientation and dock strings are mapped to enum values, and missing or unknown
 * strings become Undefined. Disable and Uninitialize are passed on to each child before the
 * container's own cleanup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class StackPanelControl : Control
    {
        private UniformGrid _uniformGrid;
        public Orientation Orientation { get; set; }
        public Dock Dock { get; set; }
        public List<Control> Controls { get; set; }
        
        /// <summary>
        /// Private, so instances come only from FromJson.
        /// </summary>
        private StackPanelControl(JToken controlToken, TemplateControl templateControl) : base( controlToken, templateControl)
        {

        }

        public static StackPanelControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            var control = new StackPanelControl(controlToken, templateControl)
            {
                Orientation = StringToOrientation(controlToken.ParseString("orientation")),
                Dock = StringToDock(controlToken.ParseString("dock")),
                Controls = controlToken.ParseArray("controls", Control.FromJson, templateControl)
            };
            return control;
        }

        private static Orientation StringToOrientation(string orientationString)
        {
            // Matching is exact and case-sensitive: "horizontal" or null falls to Undefined.
            switch (orientationString)
            {
                case "Horizontal":
                    return Orientation.Horizontal;
                case "Vertical":
                    return Orientation.Vertical;
                default:
                    return Orientation.Undefined;
            }
        }

        private static Dock StringToDock(string dockString)
        {
            switch (dockString)
            {
                case "Bottom":
                    return Dock.Bottom;
                case "Top":
                    return Dock.Top;
                case "Left":
                    return Dock.Left;
                case "Right":
                    return Dock.Right;
                default:
                    return Dock.Undefined;
            }
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            // A single-row UniformGrid places the child controls side by side in equal-width
            // cells, in list order; a vertical orientation uses a single column instead.
            _uniformGrid = Orientation == Orientation.Vertical ? new UniformGrid{Columns = 1} : new UniformGrid{Rows = 1};
            for (int i = 0; i < Controls.Count; i++)
            {
                // Children are built with the default isWrapped value, and each gets a 2-unit
                // margin inside its grid cell.
                var controlView = Controls[i].CreateView();
                controlView.Margin = new Thickness(2);
                _uniformGrid.Children.Add(controlView);
            }
            return FinalizeView(_uniformGrid);
        }

        public override void Disable()
        {
            foreach (var control in Controls)
            {
                control.Disable();
            }
        }

        /// <summary>
        /// Children are uninitialized before the grid's children are cleared, and base cleanup runs
        /// last.
        /// </summary>
        public override void Uninitialize()
        {
            foreach (var control in Controls)
            {
                control.Uninitialize();
            }
            // The grid exists only if CreateView ran, so clearing is skipped otherwise.
            if (_uniformGrid != null)
            {
                _uniformGrid.Children.Clear();
                _uniformGrid = null;
            }
            base.Uninitialize();
        }
    }
}
