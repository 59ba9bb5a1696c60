/*
 * Implements ISoundPlayer on System.Media.SoundPlayer. Play loops the file at the given path until
 * Stop is called. Errors from setting the location or starting playback are logged rather than
 * thrown.
 */
using System;
using NLog;
using Soundplayer = System.Media.SoundPlayer;

namespace Telranor.eNet.Alert
{
    public class SoundPlayer: ISoundPlayer
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly Soundplayer _soundPlayer;

        public SoundPlayer()
        {
            _soundPlayer = new Soundplayer();
        }

        public void Play(string audioFilePath)
        {
            try
            {
                _soundPlayer.SoundLocation = audioFilePath;
                _soundPlayer.PlayLooping();
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Error playing audio file: {audioFilePath}!");
            }
        }

        public void Stop()
        {
            // Stop is outside any try, so exceptions from it reach the caller.
            _soundPlayer.Stop();
        }
    }
}
