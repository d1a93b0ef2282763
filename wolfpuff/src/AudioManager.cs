/*
 * Plays short sound effects and looping background music, each gated by an on/off option read from
 * the persisted option set. LoadSound must run first: it creates the music player, builds the five
 * music paths and loads every effect clip into the engine under its array index, which the Media
 * values then name. Effect methods check SoundOn at each call, so a change takes effect on the
 * next sound. PlayBGMusic and StopBGMusic share IsPlayingBGmusic and lastPlayingBGmusic, so
 * turning music back on resumes the last track.
 */
using System;
using TDCore;
using Microsoft.WindowsCE.Forms;
using TDWM6.Audio;
using MSound;
using System.IO;
using TDMaths;

namespace wolfpuff {
    public class AudioManager {

		public static MediaPlayer mediaplayer;

        /// <summary>
        /// Each value is cast to an int index into soundPaths, so the two lists must keep the same
        /// order and length: ButtonClick maps to entry 0 and Pain to entry 7.
        /// </summary>
        private enum Media {
            ButtonClick,
            Blow,
            ImpactDull1,
            ImpactDull2,
            ImpactMetal1,
            ImpactMetal2,
            ImpactMetal3,
            Pain,
        }

        private static string[] soundPaths = new string[] {
                                               "Audio/Whoosh.wav",
                                               "Audio/Breath1.wav",
                                               "Audio/Impact1.wav",
                                               "Audio/BumpCrate.wav",
                                               "Audio/ImpactMetal08.wav",
                                               "Audio/ImpactMetal09.wav",
                                               "Audio/ImpactMetal11.wav",
                                               "Audio/PainGroan2.wav",
                                           };

        public static string[] BGMusic;
        public static bool IsPlayingBGmusic = false;
        /// <summary>
        /// Index of the last track started, which the MusicOn setter replays when music is switched
        /// back on.
        /// </summary>
        public static int lastPlayingBGmusic = 0;
		public static bool SoundOn {
			get {
				// A missing "sound" key counts as on.
				return GameData.Option.GetBool("sound", true);
			}
			set {
				GameData.Option.SetBool("sound", value);
			}
		}
		public static bool MusicOn {
			get {
				return GameData.Option.GetBool("music", true);
			}
			set {
				// Stored first because PlayBGMusic re-reads MusicOn; with the order swapped,
				// switching music on would play nothing.
				GameData.Option.SetBool("music", value);

				if (value) {
					PlayBGMusic(lastPlayingBGmusic);
				}
				else {
					StopBGMusic();
				}
			}
		}
        private static AudioEngine Sounds;

        public static void LoadSound() {
			mediaplayer = new MediaPlayer();

            BGMusic = new string[5] { 
				Path.Combine(ApplicationBase.Path, "Audio/bgsound1.mp3"), 
				Path.Combine(ApplicationBase.Path, "Audio/bgsound2.mp3"), 
				Path.Combine(ApplicationBase.Path, "Audio/bgsound3.mp3"), 
				Path.Combine(ApplicationBase.Path, "Audio/bgsound4.mp3"), 
				Path.Combine(ApplicationBase.Path, "Audio/bgsound5.mp3") 
			};

            Sounds = new AudioEngine(5, soundPaths.Length);
            for (int i = 0; i < soundPaths.Length; i++) {
                // Slot i of the engine holds soundPaths[i], which is what the Media casts rely on.
                Sounds.Load(i, Path.Combine(ApplicationBase.Path, soundPaths[i]));
            }
        }

        public static void PlayPain() {
            if (SoundOn)
                Sounds.Play((int)Media.Pain);

        }
        
        public static void PlayBlow() {
            if (SoundOn) 
                Sounds.Play((int)Media.Blow);
        }

        public static void PlayBGMusic(int type) {
            // Wraps the track number for non-negative input, so 7 plays track 2.
            type %= 5;
            if (MusicOn) {
				 
                mediaplayer.Stop();
                lastPlayingBGmusic = type;
				mediaplayer.PlayLooping(BGMusic[type]);
				IsPlayingBGmusic = true;
            }
        }

        public static void StopBGMusic() {
            // Stop is only called when a track was started through PlayBGMusic.
            if (IsPlayingBGmusic) {
               mediaplayer.Stop();
               IsPlayingBGmusic = false;
            }
        }

        public static void PlayButtonPress() {
            if (SoundOn)
                Sounds.Play((int)Media.ButtonClick);
        }

        public static void PlayImpactRandom(byte material, float force) {
            
            if (!SoundOn)
                return;

            // Volume scales with force and is capped at the ushort maximum. Force 100 gives 20000,
            // while force 400 gives 80000 and is clamped to 65535.
            ushort volume = (ushort)Math.Min(ushort.MaxValue, (uint)(force * 200));
            
            switch (material) {
                // Grass impacts and any unlisted material are silent.
                case SurfaceMaterial.GRASS:
                    break;
                case SurfaceMaterial.WOOD:
                    // A result of 0 picks the first dull clip; anything else picks the second.
                    if (MathHelper.Random(2) == 0)
                        Sounds.Play((int)Media.ImpactDull1,volume);
                    else
                        Sounds.Play((int)Media.ImpactDull2,volume);
                    break;
                case SurfaceMaterial.STONE:
                    // Results 0 and 1 pick the first two metal clips; any other result plays the
                    // third.
                    switch (MathHelper.Random(3)) {
                        case 0:
                            Sounds.Play((int)Media.ImpactMetal1,volume);
                            break;
                        case 1:
                            Sounds.Play((int)Media.ImpactMetal2, volume);
                            break;
                        default:
                            Sounds.Play((int)Media.ImpactMetal3, volume);
                            break;
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
