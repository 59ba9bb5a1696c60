/*
 * Carries one call's session id, state and remote party as plain settable properties; it has no
 * logic of its own.
 */
namespace Telranor.eNet.midaTra
{
    public class Call
    {
        /// <summary>
        /// Call states
        /// </summary>
        public enum States
        {
            HungUp,
            DialingOut,
            Active, 
            RingingIn
        }

        public int SessionId { get; set; }
        public States State { get; set; }
        public string RemoteName { get; set; }
        public string RemoteSipAddress { get; set; }


        public Call()
        {
            // A new call is hung up, with session 0 and empty, non-null remote strings.
            SessionId = 0;
            State = States.HungUp;
            RemoteName = "";
            RemoteSipAddress = "";
        }
    }
}
