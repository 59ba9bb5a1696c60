/*
 * Lists the call kinds a contact menu offers: video, audio, conference.
 */
namespace Telranor.eNet.Video.Contacts
{
    public enum ContactMenuType
    {
        SingleVideoCall,
        SingleAudioCall,
        ConferenceCall
    }
}
