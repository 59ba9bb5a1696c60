// Written for this build (see CprSample.cs): a period without CPR that a series filter finds.
namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    internal class TimePeriod
    {
        public double StartMilliseconds { get; set; }

        public double EndMilliseconds { get; set; }
    }
}
