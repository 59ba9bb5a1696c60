/*
 * Turns a WPF routed event into one line of log text. The routed event name becomes a
 * ControlEventType, the sender's type selects the matching log info class, that class builds the
 * text, and the text is then flattened to a single line.
 */
using Telranor.eNet.Workflow;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranor.eNet.AppEventLogging
{
    public enum ControlEventType
    {
        NotRecognized,
        Clicked,
        Loaded,
        LostFocus,
        DoubleClicked,
        Checked,
        Unchecked,
        CellActivated
    }

    public static class EventLoggingHelper
    {
        public static string GetLogInfo(object sender, RoutedEventArgs e)
        {
            ControlEventType eventType = ControlEventType.NotRecognized;

            // Only Click, MouseDoubleClick, Checked and Unchecked are mapped. A null event or any
            // other name stays NotRecognized but is still logged.
            switch (e?.RoutedEvent?.Name)
            {
                case "Click":
                    eventType = ControlEventType.Clicked;
                    break;
                case "MouseDoubleClick":
                    eventType = ControlEventType.DoubleClicked;
                    break;
                case "Checked":
                    eventType = ControlEventType.Checked;
                    break;
                case "Unchecked":
                    eventType = ControlEventType.Unchecked;
                    break;
            }

            ControlEventLogInfo eventLogInfo = null;

            // A null sender, or one that is not a Button, CheckBox or DataGridCell, gives an empty
            // string.
            if (sender != null)
            {
                Button button = sender as Button;

                if (button != null)
                {
                    eventLogInfo = new ButtonEventLogInfo(eventType, button);
                }

                CheckBox checkbox = sender as CheckBox;

                if (checkbox != null)
                {
                    eventLogInfo = new CheckboxEventLogInfo(eventType, checkbox);
                }

                DataGridCell dataGridCell = sender as DataGridCell;

                if (dataGridCell != null)
                {
                    eventLogInfo = new DataGridCellEventLogInfo(eventType, dataGridCell);
                }
            }

            string result = string.Empty;

            if (eventLogInfo != null)
            {
                result = eventLogInfo.GetLogInfo();
            }

            // CRLF is replaced before lone LF so each Windows line break becomes one space, not
            // two.
            return result.Replace("\r\n", " ").Replace("\n", " ");
        }
    }
}
