/*
 * Holds one status line for the login or MFA windows: its category, its text and a color value.
 * Brush turns that color into a brush when it is read.
 */
using System;
using System.Windows.Media;
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.Authorization
{
    public class StatusText
    {
        public StatusType Type { get; set; }
        public string Text { get; set; }
        public StatusColor Color { get; set; }

        /// <summary>
        /// Red, Orange and Green each have their own brush key. Any other color, such as Gray,
        /// falls to the default "TextBrush".
        /// </summary>
        public Brush Brush
        {
            get
            {
                switch (Color)
                {
                    case StatusColor.Red:
                        return Helper.Get<Brush>("RedBrush");
                    case StatusColor.Orange:
                        return Helper.Get<Brush>("OrangeBrush");
                    case StatusColor.Green:
                        return Helper.Get<Brush>("GreenBrush");
                    default:
                        return Helper.Get<Brush>("TextBrush");
                }
            }
        }
    }
}
