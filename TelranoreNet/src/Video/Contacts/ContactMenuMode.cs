/*
 * Names the three modes a contact menu opens in: single video, single audio or conference call.
 */
namespace Telranor.eNet.Video.Contacts
{
    public enum ContactMenuMode
    {
        SingleVideoCall,
        SingleAudioCall,
        ConferenceCall
    }
}
