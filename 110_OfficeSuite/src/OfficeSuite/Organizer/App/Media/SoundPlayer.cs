/*
 * Plays a named sound effect. It looks up the sound's file and volume, copies that file out of a
 * resource package into a cache directory the first time it is needed, and then plays the cached
 * copy through one shared MediaPlayer. Play wraps the work so that any exception is logged instead
 * of being thrown.
 */
namespace OfficeSuite.Organizer.App.Media
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;
    using System.Windows.Media;

    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Configuration;

    public class SoundPlayer : Common.Interfaces.ISoundPlayer
    {
        private readonly ILogger logger;
        private readonly IGlobalSettings globalSettings;
        private readonly IDispatcher dispatcher;

        /// <summary>
        /// A single player is reused, so opening a new sound replaces whatever it was playing.
        /// </summary>
        private MediaPlayer player = new MediaPlayer();

        /// <summary>
        /// Only NewAlarm is mapped, so any other Sound makes the indexer in PlayInternal throw
        /// KeyNotFoundException, which Play logs. Volume uses MediaPlayer's 0 to 1 scale.
        /// </summary>
        private Dictionary<Sound, SoundMetadata> soundToUriMapping = new Dictionary<Sound, SoundMetadata>
        {
            { Sound.NewAlarm, new SoundMetadata
            {
                File = @"/new-alarm.wav",
                Volume = 0.2
            }},
        };

        public SoundPlayer(ILogger logger, IGlobalSettings globalSettings, IDispatcher dispatcher)
        {
            this.logger = logger;
            this.globalSettings = globalSettings;
            this.dispatcher = dispatcher;
        }

        public void Play(Sound sound)
        {
            try
            {
                this.PlayInternal(sound);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        private void PlayInternal(Sound sound)
        {
            this.dispatcher.VerifyAccess();

            var soundMetadata = this.soundToUriMapping[sound];
            var uri = new Uri(soundMetadata.File, UriKind.Relative);

            // The cache name is the last segment of the part URI, so "/new-alarm.wav" becomes
            // "new-alarm.wav" inside the cache directory.
            var fileToWrite = Path.Combine(this.globalSettings.ResourcesCacheDirectory, Path.GetFileName(uri.OriginalString));
            // An existing cached file is reused as it is, so the package is opened only when no
            // copy exists yet.
            if (!File.Exists(fileToWrite))
            {
                using (var package = Package.Open(this.globalSettings.ResourceFileRelativePath, FileMode.Open, FileAccess.Read))
                {
                    if (package.PartExists(uri))
                    {
                        var packagePart = package.GetPart(uri);
                        Directory.CreateDirectory(this.globalSettings.ResourcesCacheDirectory);
                        using (var fileStream = File.Create(fileToWrite))
                        {
                            packagePart.GetStream().CopyTo(fileStream);
                        }
                    }
                }
            }

            // new Uri(string) needs an absolute path, so a relative cache directory makes this
            // throw UriFormatException, which Play only logs.
            this.player.Open(new Uri(fileToWrite));
            this.player.Volume = soundMetadata.Volume;
            this.player.Play();
        }

        private class SoundMetadata
        {
            public string File { get; set; }

            public double Volume { get; set; }
        }
    }
}
