// Written for this build: the other half of PlotCursor, which the graphs read and fill under these
// names, was missing. All of them are the cursor's samples.
namespace RALBEREN.EvmeFen.Rendering
{
    public partial class BaseWaveformGraph
    {
        internal sealed partial class PlotCursor
        {
            public System.Collections.Generic.IEnumerable<object> Samples
            {
                get { return this.data; }
                set { this.data = value; }
            }

            public System.Collections.Generic.IEnumerable<object> GetData() => this.data;

            public System.Collections.Generic.IEnumerable<object> GetSamples() => this.data;

            public void SetSamples(System.Collections.Generic.IEnumerable<object> value) => this.data = value;
        }
    }
}
