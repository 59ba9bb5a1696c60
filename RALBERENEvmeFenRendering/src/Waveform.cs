// Written for this build: the enum was missing. Its members are the ones the graphs and reports
// name; the report strips plot the first twelve.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A waveform that a graph or a strip report can show.
    /// </summary>
    public enum Waveform
    {
        Ecg,
        Ecg2,
        Ecg3,
        Ecg4,
        Etco2,
        Spo2,
        Ibp1,
        Ibp2,
        Ibp3,
        CprWaveform,
        CprCompression,
        FilteredEcg,
        EcgI,
        EcgII,
        EcgIII,
        EcgDefibAnterior,
        Impedance,
        Pressure,
        PressureVolume,
        RespiratoryFlow
    }
}
