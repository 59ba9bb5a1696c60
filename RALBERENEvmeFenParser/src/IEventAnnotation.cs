namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for annotations
    /// </summary>
    public interface IEventAnnotation : IEvent
    {
        /// <summary>
        /// The label/title of the annotations
        /// </summary>
        string Title
        {
            get;
        }
        /// <summary>
        /// The details of the annotation
        /// </summary>
        string Text
        {
            // Free text that may be empty; Title is the short label.
            get;
        }
    }
}
