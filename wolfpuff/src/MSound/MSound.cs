/*
 * Plays sound through two independent front ends. SoundPlayer keeps WavFile objects in a map keyed
 * by caller-chosen integer ids and forwards play, pause, resume and stop requests to them, per id
 * or to every entry. MediaPlayer calls the native shell sound functions directly. It offers
 * blocking playback, one-shot asynchronous playback and a looping mode that runs on a background
 * thread. That thread and the caller share the open sound handle, a playing flag and an exit
 * event, so the looping mode must always be ended through Stop, which waits for the thread before
 * closing the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

namespace MSound
{
	public class SoundPlayer : IDisposable
	{
		/// <summary>
		/// Loaded sounds by id; an id is added only after its WavFile loaded with NOERROR, so each
		/// entry here is a successfully loaded file.
		/// </summary>
		protected Dictionary<int, WavFile> mPlayList = new Dictionary<int, WavFile>();
		
		public SoundPlayer()
		{
		}
		
		/// <summary>
		/// An id already in use is rejected with ERROR and the file is not read, so reloading an id
		/// requires Remove first.
		/// </summary>
		public Wave.MMSYSERR   Load(string Filename, int Id)     //Load file
		{
			if (!mPlayList.ContainsKey(Id))
			{
				WavFile wavFile = new WavFile();
				Wave.MMSYSERR e = wavFile.Load(Filename);
				if (e == Wave.MMSYSERR.NOERROR)
				{
					mPlayList.Add(Id, wavFile);
				}
				return e;
			}
			else
			{
				return Wave.MMSYSERR.ERROR;
			}
		}

		public Wave.MMSYSERR       Play(int Id)     
		{
			if (!mPlayList.ContainsKey(Id))
			{
				return Wave.MMSYSERR.ERROR;
			}
			else
			{
				return mPlayList[Id].Play();
			}
		}
		
		public Wave.MMSYSERR       Play(int Id, int numOfTimes)     
		{
			if (!mPlayList.ContainsKey(Id))
			{
				return Wave.MMSYSERR.ERROR;
			}
			else
			{
				return mPlayList[Id].Play(numOfTimes);
			}
		}
		
		/// <summary>
		/// Loads then plays, so a second call with the same id fails inside Load with ERROR instead
		/// of replaying; use Play(Id) for sounds already loaded.
		/// </summary>
		public Wave.MMSYSERR       Play(int Id, string filename)     
		{
			Wave.MMSYSERR e = Load(filename, Id);
			if (e == Wave.MMSYSERR.NOERROR)
			{
				return Play(Id);
			}
			else
			{
				return e;
			}
		}
		
		public Wave.MMSYSERR       Play(int Id, string filename, int numOfTimes)     
		{
			Wave.MMSYSERR e = Load(filename, Id);
			if (e == Wave.MMSYSERR.NOERROR)
			{
				return Play(Id, numOfTimes);
			}
			else
			{
				return e;
			}
		}
		
		public Wave.MMSYSERR       PlayLooping(int Id)     
		{
			if (!mPlayList.ContainsKey(Id))
			{
				return Wave.MMSYSERR.ERROR;
			}
			else
			{
				return mPlayList[Id].PlayLooping();
			}
		}
		
		public Wave.MMSYSERR       PlayLooping(int Id, string filename)     
		{
			Wave.MMSYSERR e = Load(filename, Id);
			if (e == Wave.MMSYSERR.NOERROR)
			{
				return PlayLooping(Id);
			}
			else
			{
				return e;
			}
		}
		
		/// <summary>
		/// The bulk operations ignore the result codes returned by the individual WavFile calls.
		/// </summary>
		public void          PlayAll()     
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.Play();
		}
		
		public void          PlayAll(int numOfTimes)     
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.Play(numOfTimes);
		}
		
		public void          PlayAllLooping()     
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.PlayLooping();
		}

		public void          Stop(int Id)     
		{
			if (mPlayList.ContainsKey(Id))
			{
				mPlayList[Id].StopPlaying();
			}
		}
		
		public void          StopAll()     
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.StopPlaying();
		}
		
		public void          Pause(int Id)     
		{
			if (mPlayList.ContainsKey(Id))
			{
				mPlayList[Id].PausePlaying();
			}
		}
		
		public void          PauseAll()     
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.PausePlaying();
		}
		
		public void          Resume(int Id)
		{
			if (mPlayList.ContainsKey(Id))
			{
				mPlayList[Id].ResumePlaying();
			}
		}
		
		public void          ResumeAll()
		{
			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			  kvp.Value.ResumePlaying();
		}
		
		/// <summary>
		/// Only drops the map entry; the WavFile object is not stopped first.
		/// </summary>
		public Wave.MMSYSERR       Remove(int Id)
		{
			if (mPlayList.ContainsKey(Id))
			{
				mPlayList.Remove(Id);
				return Wave.MMSYSERR.NOERROR;
			}
			else
			{
				return Wave.MMSYSERR.ERROR;
			}
		}
		
		public void          RemoveAll()     
		{
			mPlayList.Clear();
		}
		
		public Boolean IsPlaying(int Id)     
		{
		    return ((mPlayList.ContainsKey(Id)) && (mPlayList[Id].IsPlaying));
		}
		
		/// <summary>
		/// Stops scanning at the first playing entry; an empty map yields false.
		/// </summary>
		public Boolean IsPlaying()     
		{
			Boolean retVal = false;

			foreach (KeyValuePair<int, WavFile> kvp in mPlayList)
			{
				retVal |= kvp.Value.IsPlaying;
				if (retVal)
				{
					break;
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Disposal only empties the map, the same as RemoveAll.
		/// </summary>
		public void Dispose()     
		{
			mPlayList.Clear();
		}
	};
	
	/// <summary>
	/// Holds a raw native sound handle returned by SndOpen; it is not closed by this type.
	/// </summary>
	public class Sound
    {
       public IntPtr Handle;
       
       public Sound(IntPtr sndHandle)
       {
          Handle = sndHandle;
       }
    }

	public class MediaPlayer : IDisposable
	{
		/// <summary>
		/// Return values of WaitForSingleObject; only WAIT_OBJECT_0 is compared against in Playing,
		/// and any other result just lets the loop recheck the playing flag.
		/// </summary>
		private const int  WAIT_ABANDONED = 0x00000080;
		private const int  WAIT_OBJECT_0  = 0x00000000;
		private const int  WAIT_TIMEOUT   = 0x00000102;   

		/// <summary>
		/// Scope argument for SndStop; with a zero handle, Stop uses it to halt sounds started by
		/// this process.
		/// </summary>
		private const int  SND_SCOPE_PROCESS = 1;   
        

		[DllImport("coredll.dll", SetLastError = true)]
		public static extern int WaitForSingleObject(IntPtr Handle, Int32 Wait);

		[DllImport("aygshell.dll", EntryPoint = "SndOpen")]
		static extern uint SndOpen(string pszSoundFile, ref IntPtr phSound);

		[DllImport("aygshell.dll", EntryPoint = "SndPlayAsync")]
        static extern uint SndPlayAsync(IntPtr hSound, uint dwFlags);

		[DllImport("aygshell.dll", EntryPoint = "SndClose")]
        static extern uint SndClose(IntPtr hSound);

		[DllImport("aygshell.dll", EntryPoint = "SndStop")]
        static extern uint SndStop(int SoundScope, IntPtr hSound);

		[DllImport("aygshell.dll", EntryPoint = "SndPlaySync")]
        static extern uint SndPlaySync(string pszSoundFile, uint dwFlags);

		[DllImport("aygshell.dll")]
        static extern uint SndGetWaitHandle(IntPtr hSound, ref IntPtr phDoneEvent);

        /// <summary>
        /// Handle shared by PlayAsync, the looping thread and Stop; zero means nothing is open.
        /// </summary>
        IntPtr mSound = IntPtr.Zero;
		private Thread mSoundThread = null;
		private string mFilename = "";
		/// <summary>
		/// Signalled by the looping thread as it exits, including its early exits on open failure,
		/// so Stop's wait cannot block forever on a thread that never got going.
		/// </summary>
		private ManualResetEvent mThreadExitEvent = new ManualResetEvent(false);
		/// <summary>
		/// True while looping is requested; Play and PlayLooping refuse to start while it is set,
		/// and clearing it makes the looping thread leave its loop within about one second.
		/// </summary>
		private bool mbPlaying = false;

		public MediaPlayer()
		{

		}

		/// <summary>
		/// Returns null when the file does not exist; otherwise wraps whatever handle SndOpen
		/// wrote.
		/// </summary>
		public Sound LoadSound(string filename)
		{
			if (System.IO.File.Exists(filename))
			{
				IntPtr ptr = new IntPtr();
				SndOpen(filename, ref ptr);
				return new Sound(ptr);
			}
			return null;
		}

		public void PlayAsyncSound(Sound sound)
		{
			SndPlayAsync(sound.Handle, 0);
		}

        // simple play
		public bool Play(string filename)
		{
			// SndPlaySync blocks the caller until the sound ends, and it is skipped while a
			// looping sound is active.
			if (!mbPlaying)
			{
				if (System.IO.File.Exists(filename))
				{
					SndPlaySync(filename, 0);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		// Play a looping async sound
		//
		public bool PlayLooping(string filename)
		{
			if (!mbPlaying)
			{
				if (System.IO.File.Exists(filename))
				{
					// The filename and flag are set before Start so the new thread reads them;
					// marking it a background thread keeps it from holding the process open.
					mSoundThread  = new Thread(new ThreadStart(this.Playing));
					mSoundThread.IsBackground = true;
					mFilename     = filename;
					mbPlaying     = true;
					mThreadExitEvent.Reset();
					mSoundThread.Start();
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Body of the looping thread: open the file, obtain its completion event, then replay each
		/// time that event signals.
		/// </summary>
		protected void Playing()
		{
			uint rc = SndOpen(mFilename, ref mSound);

			if (rc != 0)
			{
				mbPlaying = false;
				mThreadExitEvent.Set();
				return;
			}
			
			IntPtr soundEvent = IntPtr.Zero;
			
			rc = SndGetWaitHandle(mSound, ref soundEvent);
			
			if (rc != 0)
			{
				mbPlaying = false;
				mThreadExitEvent.Set();
				return;
			}

			// Starting at WAIT_OBJECT_0 makes the first pass play immediately.
			Int32 waitResult = WAIT_OBJECT_0;
			mThreadExitEvent.Reset();

			while (mbPlaying)
			{
				if (waitResult == WAIT_OBJECT_0)
				{
					SndPlayAsync(mSound, 0);
				}

				// The one-second timeout bounds how long the loop takes to notice mbPlaying
				// turning false; a timeout does not replay, only a signalled completion does.
				waitResult = WaitForSingleObject(soundEvent, 1000);
			}
			mbPlaying = false;
			mThreadExitEvent.Set();
		}

		// for playing short effect async but without looping
		//
		public bool PlayAsync(string filename)
		{
			if (System.IO.File.Exists(filename))
			{
				// A handle left from an earlier one-shot is closed only when no looping thread is
				// using mSound.
				if (mSoundThread == null && mSound != IntPtr.Zero)
				{
					SndClose(mSound);
					mSound = IntPtr.Zero;
				}
				uint rc = SndOpen(filename, ref mSound);

				if (rc != 0)
					return false;

				SndPlayAsync(mSound, 0);
				
				return true;
			}
			else
			{
				return false;
			}
		}

		// Stop looping of sound
		//
		public void Stop()
		{
			// Are we playing a sound on a background thread?
			if (mSoundThread != null)
			{
				// Clearing the flag, then stopping the sound, lets the thread wake from its wait
				// and exit.
				mbPlaying = false;

				SndStop(SND_SCOPE_PROCESS, System.IntPtr.Zero);

				// The handle is closed only after the thread has signalled its exit, so the thread
				// never uses a closed handle.
				mThreadExitEvent.WaitOne();

				SndClose(mSound);
				mSound       = System.IntPtr.Zero;
				mSoundThread = null;
			}
			else
			{
				// if sound was opened in async playing
				if (mSound != System.IntPtr.Zero)
				{
					SndStop(SND_SCOPE_PROCESS, System.IntPtr.Zero);
					SndClose(mSound);
					mSound = System.IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Disposal is Stop, ending any looping thread and closing the open handle.
		/// </summary>
		public void Dispose()
		{
			Stop();
		}
	}

}
