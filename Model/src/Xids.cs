namespace Model
{
    /// <summary>
    /// XID codes of the events that the models look for by code.
    /// </summary>
    public class Xids
    {
        public enum Xid : uint
        {
            AED_AUDIO = 0x00000050
        }
    }
}
