/*
 * Declares a player that plays an audio file by path and stops it, plus the SoundStage enum of
 * silence and audio phases.
 */
namespace Telranor.eNet.Alert
{
    public interface ISoundPlayer
    {
        void Play(string audioFilePath);
        void Stop();
    }

    public enum SoundStage
    {
        InitialSilence,
        InitialAudio,
        RepeatSilence,
        RepeatAudio,
        SnoozeSilence,
        FinalSilence,
        DismissedSilence
    }
}
