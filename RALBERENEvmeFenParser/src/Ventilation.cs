using System.Linq.Expressions;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Concrete class which is the implementation of the IVentilation interface
    /// </summary>
    public class Ventilation : Data, IVentilation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ventilation" /> class.
        /// </summary>
        /// <param name="second">The second.</param>
        /// <param name="millisecond">The millisecond.</param>
        public Ventilation(int second, int millisecond)
            : base(second, millisecond)
        {
        }
    }
}
