#region

using System;

#endregion

namespace Telranor.eNet.Telemetry.Ralberen
{
    /// <summary>
    /// Pairs a RalberenService.EventId with an untyped argument that receivers have to cast.
    /// </summary>
    public class SdkEventArgs : EventArgs
    {
        #region Properties

        public RalberenService.EventId EventId { get; set; }

        public object Argument { get; set; }

        #endregion
    }

    internal class Converted12LeadToPdfArgs : EventArgs
    {
        #region Properties

        public string PdfPath { get; set; }

        #endregion
    }
}
