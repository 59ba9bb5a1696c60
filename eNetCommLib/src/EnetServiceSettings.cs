namespace eNetCommLib
{
    /// <summary>
    /// One active web service binding, as eNetSettings reports it.
    /// </summary>
    public class EnetServiceSettings
    {
        /// <summary>
        /// The binding configuration name, e.g. "UnsecuredTransactionServiceBasicHttpEndPoint".
        /// </summary>
        public string Name { get; set; }
        public bool IsSecure { get; set; }
    }
}
