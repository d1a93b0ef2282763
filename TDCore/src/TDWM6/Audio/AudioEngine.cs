using MSound;

namespace TDWM6.Audio
{
	/// <summary>
	/// Sound effects on a fixed number of channels: a sound plays on the first channel that is
	/// not playing, so several sounds, or one sound several times, play at once. A sound started
	/// while every channel is busy is dropped.
	/// </summary>
	public class AudioEngine
	{
		private WavFile[] sounds_;
		private WavFile[] channels_;

		public AudioEngine(int channels, int sounds)
		{
			sounds_ = new WavFile[sounds];
			channels_ = new WavFile[channels];
			for (int i = 0; i < channels; i++)
			{
				channels_[i] = new WavFile();
			}
		}

		/// <summary>
		/// Reads a PCM WAV file; a missing file throws.
		/// </summary>
		public void Load(int id, string path)
		{
			sounds_[id] = new WavFile();
			sounds_[id].Load(path);
		}

		public void Play(int id)
		{
			Play(id, ushort.MaxValue);
		}

		/// <summary>
		/// Volume 0xFFFF is full volume.
		/// </summary>
		public void Play(int id, ushort volume)
		{
			foreach (WavFile channel in channels_)
			{
				if (!channel.IsPlaying)
				{
					channel.Play(sounds_[id], 1, volume);
					return;
				}
			}
		}
	}
}
