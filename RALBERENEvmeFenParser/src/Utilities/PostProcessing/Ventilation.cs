// Written for this build (see CprSample.cs): a ventilation that a series filter finds.
namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    internal class Ventilation
    {
        public double ElapsedMilliseconds { get; set; }

        public static explicit operator Parser.Ventilation(Ventilation ventilation)
        {
            return new Parser.Ventilation((int)(ventilation.ElapsedMilliseconds / 1000), (int)(ventilation.ElapsedMilliseconds % 1000));
        }
    }
}
