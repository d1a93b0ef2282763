using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MSound
{
	/// <summary>
	/// A PCM WAV file played through waveOut, and the microphone recorded through waveIn as
	/// 16-bit mono. Nothing is called back: the driver sets WHDR_DONE in a header when its buffer
	/// is finished, and IsPlaying and LargestAmplitude look at the headers when they are read.
	/// The headers stay in unmanaged memory while the driver holds them.
	/// </summary>
	public class WavFile
	{
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutOpen(out IntPtr phwo, uint uDeviceID, Wave.WAVEFORMATEX pwfx, IntPtr dwCallback, IntPtr dwInstance, int fdwOpen);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutPrepareHeader(IntPtr hwo, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutWrite(IntPtr hwo, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutUnprepareHeader(IntPtr hwo, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutReset(IntPtr hwo);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutPause(IntPtr hwo);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutRestart(IntPtr hwo);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutSetVolume(IntPtr hwo, uint dwVolume);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveOutClose(IntPtr hwo);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInOpen(out IntPtr phwi, uint uDeviceID, Wave.WAVEFORMATEX pwfx, IntPtr dwCallback, IntPtr dwInstance, int fdwOpen);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInPrepareHeader(IntPtr hwi, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInAddBuffer(IntPtr hwi, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInStart(IntPtr hwi);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInReset(IntPtr hwi);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInUnprepareHeader(IntPtr hwi, IntPtr pwh, int cbwh);
		[DllImport("coredll.dll")]
		static extern Wave.MMSYSERR waveInClose(IntPtr hwi);

		private static readonly int HeaderSize = Marshal.SizeOf(typeof(Wave.WAVEHDR));
		private static readonly int FlagsOffset = (int)Marshal.OffsetOf(typeof(Wave.WAVEHDR), "dwFlags");

		private const int RecordBuffers = 10;
		private const int RecordRate = 11025;

		private Wave.WAVEFORMATEX format_ = new Wave.WAVEFORMATEX();
		private Wave.WAVEHDR data_ = new Wave.WAVEHDR();
		private IntPtr waveOut_;
		private IntPtr header_;

		private IntPtr waveIn_;
		private Wave.WAVEHDR[] recordData_;
		private IntPtr[] recordHeaders_;
		private int nextBuffer_;
		private int largestAmplitude_;

		public WavFile()
		{
		}

		/// <summary>
		/// Reads the format and the samples from the RIFF chunks; a missing file throws.
		/// </summary>
		public Wave.MMSYSERR Load(string fileName)
		{
			using (BinaryReader rdr = new BinaryReader(File.OpenRead(fileName)))
			{
				Stream fs = rdr.BaseStream;
				fs.Seek(12, SeekOrigin.Begin);	// "RIFF", size, "WAVE"
				while (true)
				{
					string id = Encoding.ASCII.GetString(rdr.ReadBytes(4));
					uint length = rdr.ReadUInt32();
					long next = fs.Position + length + (length & 1);
					if (id == "data")
						return data_.Read(rdr, length, format_.nBlockAlign);
					if (id == "fmt ")
						format_.Read(rdr);
					fs.Seek(next, SeekOrigin.Begin);
				}
			}
		}

		public Wave.MMSYSERR Play()
		{
			return Play(1);
		}

		public Wave.MMSYSERR Play(int numOfTimes)
		{
			return Play(this, (uint)numOfTimes, ushort.MaxValue);
		}

		public Wave.MMSYSERR PlayLooping()
		{
			return Play(this, uint.MaxValue, ushort.MaxValue);
		}

		/// <summary>
		/// Plays the samples of sound on this file's own waveOut, so that one loaded sound can
		/// play on several at once. Volume 0xFFFF is full volume.
		/// </summary>
		internal Wave.MMSYSERR Play(WavFile sound, uint loops, ushort volume)
		{
			StopPlaying();
			Wave.MMSYSERR e = waveOutOpen(out waveOut_, Wave.WAVE_MAPPER, sound.format_, IntPtr.Zero, IntPtr.Zero, 0);
			if (e != Wave.MMSYSERR.NOERROR)
			{
				waveOut_ = IntPtr.Zero;
				return e;
			}
			waveOutSetVolume(waveOut_, ((uint)volume << 16) | volume);
			if (header_ == IntPtr.Zero)
				header_ = Memory.LocalAlloc(0, (uint)HeaderSize);
			sound.data_.dwFlags = Wave.WAVEHDR.WHDR_BEGINLOOP | Wave.WAVEHDR.WHDR_ENDLOOP;
			sound.data_.dwLoops = loops;
			Marshal.StructureToPtr(sound.data_, header_, false);
			waveOutPrepareHeader(waveOut_, header_, HeaderSize);
			return waveOutWrite(waveOut_, header_, HeaderSize);
		}

		public void StopPlaying()
		{
			if (waveOut_ != IntPtr.Zero)
			{
				waveOutReset(waveOut_);
				waveOutUnprepareHeader(waveOut_, header_, HeaderSize);
				waveOutClose(waveOut_);
				waveOut_ = IntPtr.Zero;
			}
		}

		public void PausePlaying()
		{
			if (waveOut_ != IntPtr.Zero)
				waveOutPause(waveOut_);
		}

		public void ResumePlaying()
		{
			if (waveOut_ != IntPtr.Zero)
				waveOutRestart(waveOut_);
		}

		public bool IsPlaying
		{
			get { return waveOut_ != IntPtr.Zero && (Marshal.ReadInt32(header_, FlagsOffset) & Wave.WAVEHDR.WHDR_DONE) == 0; }
		}

		/// <summary>
		/// Stops any recording and makes the buffers for it: ms milliseconds of sound in all,
		/// split into RecordBuffers buffers that take turns.
		/// </summary>
		public void PreLoad(int ms)
		{
			StopRecording();
			if (recordData_ == null)
			{
				recordData_ = new Wave.WAVEHDR[RecordBuffers];
				recordHeaders_ = new IntPtr[RecordBuffers];
				for (int i = 0; i < RecordBuffers; i++)
				{
					recordData_[i] = new Wave.WAVEHDR();
					recordHeaders_[i] = Memory.LocalAlloc(0, (uint)HeaderSize);
				}
			}
			for (int i = 0; i < RecordBuffers; i++)
				recordData_[i].Init((uint)(RecordRate * ms / 1000 / RecordBuffers * 2), true);
		}

		/// <summary>
		/// Records 16-bit mono at 11025 Hz into the buffers PreLoad made; nothing is recorded
		/// when there is no microphone.
		/// </summary>
		public void StartRecording()
		{
			Wave.WAVEFORMATEX format = new Wave.WAVEFORMATEX();
			format.wFormatTag = Wave.WAVEHDR.WAVE_FORMAT_PCM;
			format.nChannels = 1;
			format.nSamplesPerSec = RecordRate;
			format.nAvgBytesPerSec = RecordRate * 2;
			format.nBlockAlign = 2;
			format.wBitsPerSample = 16;
			if (waveInOpen(out waveIn_, Wave.WAVE_MAPPER, format, IntPtr.Zero, IntPtr.Zero, 0) != Wave.MMSYSERR.NOERROR)
			{
				waveIn_ = IntPtr.Zero;
				return;
			}
			for (int i = 0; i < RecordBuffers; i++)
			{
				recordData_[i].dwFlags = 0;
				Marshal.StructureToPtr(recordData_[i], recordHeaders_[i], false);
				waveInPrepareHeader(waveIn_, recordHeaders_[i], HeaderSize);
				waveInAddBuffer(waveIn_, recordHeaders_[i], HeaderSize);
			}
			nextBuffer_ = 0;
			largestAmplitude_ = 0;
			waveInStart(waveIn_);
		}

		public void StopRecording()
		{
			if (waveIn_ != IntPtr.Zero)
			{
				waveInReset(waveIn_);
				foreach (IntPtr header in recordHeaders_)
					waveInUnprepareHeader(waveIn_, header, HeaderSize);
				waveInClose(waveIn_);
				waveIn_ = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The largest absolute sample of the latest filled buffer. Reading it hands the filled
		/// buffers back to the driver to record into again.
		/// </summary>
		public int LargestAmplitude
		{
			get
			{
				for (int i = 0; waveIn_ != IntPtr.Zero && i < RecordBuffers; i++)
				{
					IntPtr header = recordHeaders_[nextBuffer_];
					int flags = Marshal.ReadInt32(header, FlagsOffset);
					if ((flags & Wave.WAVEHDR.WHDR_DONE) == 0)
						break;
					Wave.WAVEHDR data = recordData_[nextBuffer_];
					Marshal.PtrToStructure(header, data);
					short[] samples = new short[data.dwBytesRecorded / 2];
					Marshal.Copy(data.lpData, samples, 0, samples.Length);
					largestAmplitude_ = 0;
					foreach (short sample in samples)
						largestAmplitude_ = Math.Max(largestAmplitude_, Math.Abs((int)sample));
					Marshal.WriteInt32(header, FlagsOffset, flags & ~Wave.WAVEHDR.WHDR_DONE);
					waveInAddBuffer(waveIn_, header, HeaderSize);
					nextBuffer_ = (nextBuffer_ + 1) % RecordBuffers;
				}
				return largestAmplitude_;
			}
		}
	}
}
