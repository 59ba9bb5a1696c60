namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for paddle type
    /// </summary>
    public interface IEventPaddle : IEvent
    {
        /// <summary>
        /// The type of paddle - R and M Series - Front panel, Standard/Proctor Defib or Advanced Defib
        /// </summary>
        PaddleType Paddle
        {
            // Tells which paddle type was attached.
            get;
        }
    }
}
