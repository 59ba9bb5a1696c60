// Written for this build: the interface was missing; DataSampleSpo2 implements it.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// An SpO2 sample of a channel.
    /// </summary>
    public interface IDataSampleSpo2 : IDataSample
    {
    }
}
