using System;
using System.Runtime.InteropServices;
using System.IO;


namespace MSound
{

public class Wave
{
    public enum MMSYSERR
    {
        NOERROR 	= (0),                    /* no error */
        ERROR	 	= (NOERROR      + 1),     /* unspecified error */
        BADDEVICEID 	= (NOERROR      + 2),     /* device ID out of range */
        NOTENABLED 	= (NOERROR      + 3),     /* driver failed enable */
        ALLOCATED 	= (NOERROR      + 4),     /* device already allocated */
        INVALHANDLE 	= (NOERROR      + 5),     /* device handle is invalid */
        NODRIVER 	= (NOERROR      + 6),     /* no device driver present */
        NOMEM 		= (NOERROR      + 7),     /* memory allocation error */
        NOTSUPPORTED 	= (NOERROR      + 8),     /* function isn't supported */
        BADERRNUM 	= (NOERROR      + 9),     /* error value out of range */
        INVALFLAG 	= (NOERROR      + 10),    /* invalid flag passed */
        INVALPARAM 	= (NOERROR      + 11),    /* invalid parameter passed */
        HANDLEBUSY 	= (NOERROR      + 12),    /* handle being used */
                        /* simultaneously on another */
                        /* thread (eg callback) */
        INVALIDALIAS 	= (NOERROR      + 13),    /* specified alias not found */
        BADDB 		= (NOERROR      + 14),    /* bad registry database */
        KEYNOTFOUND 	= (NOERROR      + 15),    /* registry key not found */
        READERROR 	= (NOERROR      + 16),    /* registry read error */
        WRITEERROR 	= (NOERROR      + 17),    /* registry write error */
        DELETEERROR 	= (NOERROR      + 18),    /* registry delete error */
        VALNOTFOUND 	= (NOERROR      + 19),    /* registry value not found */
        NODRIVERCB	= (NOERROR      + 20),    /* driver does not call DriverCallback */
        LASTERROR	= (NOERROR      + 20)     /* last error in range */
    }

    public delegate void WaveOutProcDelegate(IntPtr hdrvr, int uMsg, int dwUser, ref WAVEHDR wavhdr, int dwParam2);

    /// <summary>
    /// Format fields read from fixed byte offsets in a canonical WAV file header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class WAVEFORMATEX
    {
        protected const int WF_OFFSET_FORMATTAG		= 20;
        protected const int WF_OFFSET_CHANNELS		= 22;
        protected const int WF_OFFSET_SAMPLESPERSEC	= 24;
        protected const int WF_OFFSET_AVGBYTESPERSEC	= 28;
        protected const int WF_OFFSET_BLOCKALIGN	= 32;
        protected const int WF_OFFSET_BITSPERSAMPLE	= 34;
        public const int WF_OFFSET_DATA			= 44;

	public UInt16 wFormatTag;		/* format type */
	public UInt16 nChannels;		/* number of channels (i.e. mono, stereo, etc.) */
	public UInt32 nSamplesPerSec;	/* sample rate */
	public UInt32 nAvgBytesPerSec;	/* for buffer estimation  */
	public UInt16 nBlockAlign;  		/* block size of data */
	public UInt16 wBitsPerSample;		/* number of bits per sample of mono data */

        // Note: previous versions of WAVEFORMATEX had 18 bytes, so WF_OFFSET_DATA replaces the old sizeof (WAVEFORMATEX)
        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/multimed/htm/_win32_waveformatex_str.asp

        public void SeekTo(Stream fs)
        {
            // Positions the stream at byte 20, where Read expects wFormatTag.
            fs.Seek(WF_OFFSET_FORMATTAG, SeekOrigin.Begin);
        }
        public void Skip(Stream fs)
        {
            fs.Seek(WF_OFFSET_DATA, SeekOrigin.Begin);
        }
        /// <summary>
        /// Reads 16 bytes of fields plus 8 more. Starting from SeekTo, this ends at byte 44
        /// (WF_OFFSET_DATA).
        /// </summary>
        public void Read(BinaryReader rdr)
        {
            wFormatTag       = rdr.ReadUInt16();
            nChannels        = rdr.ReadUInt16();
            nSamplesPerSec   = rdr.ReadUInt32();
            nAvgBytesPerSec  = rdr.ReadUInt32();
            nBlockAlign      = rdr.ReadUInt16();
            wBitsPerSample   = rdr.ReadUInt16();
            rdr.ReadUInt32();   // cbSize
            rdr.ReadUInt32();   // nReserved
        }
        /// <summary>
        /// Writes only the 16 field bytes, without cbSize or anything after it.
        /// </summary>
        public void Write(BinaryWriter wrtr)
        {
            wrtr.Write(wFormatTag);
            wrtr.Write(nChannels);
            wrtr.Write(nSamplesPerSec);
            wrtr.Write(nAvgBytesPerSec);
            wrtr.Write(nBlockAlign);
            wrtr.Write(wBitsPerSample);
        }
    }

    /// <summary>
    /// Owns the unmanaged block at lpData; Dispose releases it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class WAVEHDR : IDisposable
    {
        public const int WHDR_DONE = 0x00000001;  // done bit
        public const int WHDR_PREPARED = 0x00000002;  // set if this header has been prepared
        public const int WHDR_BEGINLOOP = 0x00000004;  // loop start block
        public const int WHDR_ENDLOOP = 0x00000008;  // loop end block
        public const int WHDR_INQUEUE = 0x00000010;  // reserved for driver

        public const int WAVE_FORMAT_PCM = 1;

        public IntPtr 	lpData = IntPtr.Zero;		/* pointer to locked data block */
        public uint 	dwBufferLength;		/* length of data buffer */
        public uint 	dwBytesRecorded;	/* used for input only */
        public uint 	dwUser;			/* for client's use */
        public uint 	dwFlags;		/* assorted flags (see defines) */
        public uint 	dwLoops;		/* loop control counter */
        public IntPtr 	lpNext = IntPtr.Zero;		/* PWaveHdr, reserved for driver */
        public uint 	reserved;		/* reserved for driver */


        /// <summary>
        /// align must be nonzero. The buffer length is rounded up to a multiple of align (1001 with
        /// align 4 → 1004). Only readLength bytes are copied, and the padding is not cleared here.
        /// </summary>
        public MMSYSERR Read(BinaryReader rdr, uint readLength, int align)
        {
            uint paddedLength = readLength;
            if ((paddedLength % align) != 0)
                paddedLength += (uint)(align -(paddedLength % align));
            if (lpData != IntPtr.Zero && dwBufferLength < paddedLength)
            {
                Memory.LocalFree(lpData);
                lpData = IntPtr.Zero;
            }
            dwBufferLength = paddedLength;
            byte[] b = new byte[readLength];
            rdr.Read(b, 0, b.Length);
            if (lpData == IntPtr.Zero)
                lpData = Memory.LocalAlloc(0, paddedLength);

            if (lpData == IntPtr.Zero) 
                return MMSYSERR.NOMEM;
            Marshal.Copy(b, 0, lpData, b.Length);
            return MMSYSERR.NOERROR;
        }
        /// <summary>
        /// Writes dwBytesRecorded bytes, not dwBufferLength.
        /// </summary>
        public MMSYSERR Write(BinaryWriter wrtr)
        {
            if (lpData == IntPtr.Zero)
                return MMSYSERR.NOMEM;
            byte[] b = new byte[dwBytesRecorded];
            Marshal.Copy(lpData, b, 0, b.Length);
            wrtr.Write(b);
            return MMSYSERR.NOERROR;
        }
        /// <summary>
        /// Reallocates only when growing. A smaller request keeps the larger block but sets
        /// dwBufferLength to the request. With init, the bytes are zeroed one at a time.
        /// </summary>
        public MMSYSERR Init(uint bufferLength, bool init)
        {
            if (lpData != IntPtr.Zero && dwBufferLength < bufferLength)
            {
                Memory.LocalFree(lpData);
                lpData = IntPtr.Zero;
            }
            if (lpData == IntPtr.Zero)
                lpData = Memory.LocalAlloc(0, bufferLength);
            dwBufferLength = bufferLength;

            if (lpData == IntPtr.Zero)
                return MMSYSERR.NOMEM;

            if (init)
                for (long i = 0; i < bufferLength; i ++)
                    Marshal.WriteByte(lpData, (int)i, 0);

            return MMSYSERR.NOERROR;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (lpData != IntPtr.Zero)
            Memory.LocalFree(lpData);
        }

        #endregion
    }

    public const uint WAVE_MAPPER	= 0xFFFFFFFF;
    public const uint CALLBACK_WINDOW	= 0x00010000;    /* dwCallback is a HWND */
    public const int CALLBACK_FUNCTION	= 0x00030000;    /* dwCallback is a FARPROC */

    private const int WAVERR_BASE = 32;
    private const int MMSYSERR_BASE = 0;

    private enum WAVERR
    {
        NONE                = 0,
        BADFORMAT           = WAVERR_BASE + 0,      /* unsupported wave format */
        STILLPLAYING        = WAVERR_BASE + 1,      /* still something playing */
        UNPREPARED          = WAVERR_BASE + 2,      /* header not prepared */
        SYNC                = WAVERR_BASE + 3,      /* device is synchronous */
        LASTERROR           = WAVERR_BASE + 3,      /* last error in range */
    }
    public const uint WAVE_INVALIDFORMAT	= 0x00000000;     /* invalid format */
    /// <summary>
    /// Bit flags that can be combined, matching the dwFormats value of WAVEINCAPS.
    /// </summary>
    public const uint WAVE_FORMAT_1M08		= 0x00000001;     /* 11.025 kHz, Mono,   8-bit  */
    public const uint WAVE_FORMAT_1S08		= 0x00000002;     /* 11.025 kHz, Stereo, 8-bit  */
    public const uint WAVE_FORMAT_1M16		= 0x00000004;     /* 11.025 kHz, Mono,   16-bit */
    public const uint WAVE_FORMAT_1S16		= 0x00000008;     /* 11.025 kHz, Stereo, 16-bit */
    public const uint WAVE_FORMAT_2M08		= 0x00000010;     /* 22.05  kHz, Mono,   8-bit  */
    public const uint WAVE_FORMAT_2S08		= 0x00000020;     /* 22.05  kHz, Stereo, 8-bit  */
    public const uint WAVE_FORMAT_2M16		= 0x00000040;     /* 22.05  kHz, Mono,   16-bit */
    public const uint WAVE_FORMAT_2S16		= 0x00000080;     /* 22.05  kHz, Stereo, 16-bit */
    public const uint WAVE_FORMAT_4M08		= 0x00000100;     /* 44.1   kHz, Mono,   8-bit  */
    public const uint WAVE_FORMAT_4S08		= 0x00000200;     /* 44.1   kHz, Stereo, 8-bit  */
    public const uint WAVE_FORMAT_4M16		= 0x00000400;     /* 44.1   kHz, Mono,   16-bit */
    public const uint WAVE_FORMAT_4S16		= 0x00000800;     /* 44.1   kHz, Stereo, 16-bit */

}
}
