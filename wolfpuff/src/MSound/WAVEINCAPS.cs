using System;

namespace MSound
{
	/// <summary>
	/// Contains information about a specified wave-audio input device
	/// </summary>
	public class WAVEINCAPS
	{
		/// <summary>
		/// 80 bytes: wMid 0, wPid 2, vDriverVersion 4, szPname 8-71 (32 UTF-16 chars), dwFormats
		/// 72, wChannels 76, wReserved1 78.
		/// </summary>
		private const uint WAVEINCAPS_SIZE = 80;
		private byte[] m_data;

		public WAVEINCAPS()
		{
			this.m_data = new byte[WAVEINCAPS_SIZE];
		}

		/// <summary>
		/// Returns the internal array itself, so whatever fills it is what the properties then
		/// read.
		/// </summary>
		public static implicit operator byte[] (WAVEINCAPS caps)
		{
			return caps.m_data;
		}

		/// <summary>
		/// size of the structure in bytes
		/// </summary>
		public uint Size
		{
			get { return WAVEINCAPS_SIZE; }
		}

		/// <summary>
		/// manufacturer identifier for the device driver for the waveform-audio  device.
		/// </summary>
		public ushort wMid
		{
			get { return BitConverter.ToUInt16(this.m_data, 0 * sizeof(ushort)); }
		}

		/// <summary>
		/// product identifier for the waveform-audio device.
		/// </summary>
		public ushort wPid
		{
			get { return BitConverter.ToUInt16(this.m_data, 1 * sizeof(ushort)); }
		}

		/// <summary>
		/// version number of the device driver for the waveform-audio  device.
		/// </summary>
		public uint vDriverVersion
		{
			get { return BitConverter.ToUInt32(this.m_data, 2 * sizeof(ushort)); }
		}

		/// <summary>
		/// NULL-terminated string containing the product name.
		/// </summary>
		public string szPname
		{
			get {
				// All 32 characters are kept, including the terminating null and anything after
				// it.
				char[] c = new char[32];
				for (int i = 0; i < 32; i++)
				{
					c[i] = (char)BitConverter.ToUInt16(this.m_data, i*2+4*sizeof(ushort));
				}
				return new string(c);
			}
		}

		/// <summary>
		/// flags indicating the standard formats that the device supports.
		/// </summary>
		public uint dwFormats
		{
			get { return BitConverter.ToUInt32(this.m_data, 36 * sizeof(ushort)); }
		}

		/// <summary>
		/// number of channels supported by the device.
		/// </summary>
		public ushort wChannels
		{
			get { return BitConverter.ToUInt16(this.m_data, 38 * sizeof(ushort)); }
		}

		/// <summary>
		/// packing
		/// </summary>
		public ushort wReserved1
		{
			get { return BitConverter.ToUInt16(this.m_data, 39 * sizeof(ushort)); }
		}
	}
}
