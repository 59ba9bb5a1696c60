// Written for this build: the interface was missing; DataSampleCpr implements it.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// A CPR sample of a channel.
    /// </summary>
    public interface IDataSampleCpr : IDataSample
    {
    }
}
