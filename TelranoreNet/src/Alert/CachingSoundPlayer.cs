/*
 * Plays audio files in a loop through one System.Media.SoundPlayer per path, reusing the cached
 * player on later plays of the same file; Stop halts every cached player.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Media;

namespace Telranor.eNet.Alert
{
    public class CachingSoundPlayer : ISoundPlayer
    {
        private readonly Dictionary<string, System.Media.SoundPlayer> _soundPlayers;
        private readonly static Logger _logger = LogManager.GetCurrentClassLogger();

        public CachingSoundPlayer()
        {
            _soundPlayers = new Dictionary<string, System.Media.SoundPlayer>();
        }

        public void Play(string audioFilePath)
        {
            // Failures such as a missing or unreadable file are logged instead of being thrown to
            // the caller.
            try
            {
                var soundPlayer = CreateOrGetCachedSoundPlayer(audioFilePath);
                soundPlayer.PlayLooping();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Error playing audio file: {audioFilePath}!");
            }
        }

        private System.Media.SoundPlayer CreateOrGetCachedSoundPlayer(string audioFilePath)
        {
            // Players are keyed by the exact path string, so two different spellings of the same
            // file get separate players.
            if (!_soundPlayers.TryGetValue(audioFilePath, out var soundPlayer))
            {
                _logger.Info($"Creating cached sound player for audio file: {audioFilePath}");
                soundPlayer = new System.Media.SoundPlayer(audioFilePath);
                _soundPlayers.Add(audioFilePath, soundPlayer);
            }

            return soundPlayer;
        }

        public void Stop()
        {
            foreach (var soundPlayer in _soundPlayers)
            {
                soundPlayer.Value.Stop();
            }
        }
    }
}
