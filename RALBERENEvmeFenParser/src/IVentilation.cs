// Written for this build: the interface was missing; Ventilation and the parse results use it.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// A ventilation, stamped with its time.
    /// </summary>
    public interface IVentilation : IData
    {
    }
}
