using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace Base
{
	/// <summary>
	/// A Class that provides a Pocket PC for Smart Device Framework equivalent 
	/// for the System.Win32.SystemInfo Compact Framework managed class.
	/// </summary>
	public class DeviceID
	{
		/// <summary>
		/// An Integer that identifies a standard I/O control code. The IOCTL_HAL_GET_DEVICEID
		/// refers to the 'GetDeviceID ioctl code: value = 0x1010054' of type
		/// METHOD_BUFFERED (0), function 21 and of 'Any Access' (0). FILE DEVICE_HAL = 0x00000101
		/// </summary>
		private const int	METHOD_BUFFERED				= 0;
		private const int	FILE_ANY_ACCESS				= 0;
		private const int	FILE_DEVICE_HAL				= 0x00000101;
		/// <summary>
		/// This works out to 0x01010054: device 0x101 in the high word and function 21 shifted left
		/// by 2.
		/// </summary>
		private int			IOCTL_HAL_GET_DEVICEID		= (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (21 << 2) | METHOD_BUFFERED;

		private const int	ERROR_NOT_SUPPORTED			= 50;
		private const int	ERROR_INSUFFICIENT_BUFFER	= 0x7A;

		/// <summary>
		/// Declares KernelIoControl Win32 function.
		/// </summary>
		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool KernelIoControl(
			int		 dwIoControlCode, 
			IntPtr	 lpInBuf, 
			int		 nInBufSize, 
			byte[]	 lpOutBuf, 
			int		 nOutBufSize, 
			ref int	 lpBytesReturned);

		public string PresetID;
		public string PlatformID;

		/// <summary>
		/// A DeviceID class constructor.
		/// </summary>
		public DeviceID()
		{
			// Buffer must always start with its size:
			byte[] temp = new byte[20]; 
			int outsize = temp.Length;
			int bytesReturned = 0;
			bool isSuccessful = false;

			// The first four bytes announce the buffer size to the driver, which reads them as the
			// size of its DEVICE_ID struct.
			BitConverter.GetBytes(outsize).CopyTo(temp, 0);

			while(!isSuccessful)
			{
				// Kernel library function:
				if(KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, 
					temp, outsize,ref bytesReturned))
				{
					isSuccessful = true;
				}
				else
				{
					int error = Marshal.GetLastWin32Error();
					switch(error){
							//The OEM doesn't support this function which is ok.
						case ERROR_NOT_SUPPORTED:
							throw new NotSupportedException
								("IOCTL_HAL_GET_DEVICEID is not supported on this device", 
								new System.ComponentModel.Win32Exception(error));

						case ERROR_INSUFFICIENT_BUFFER:
							// On a too-small buffer the driver writes the required size into the
							// first four bytes. The buffer is reallocated to that size and the
							// call is retried.
							outsize = BitConverter.ToInt32(temp,0);
							temp = new byte[outsize];
							BitConverter.GetBytes(outsize).CopyTo(temp, 0);
							break;
						default:
							throw new System.ComponentModel.Win32Exception(error, "Unexpected error");
					}
				}
			}

			// The header holds offset and length pairs for the preset and platform IDs, each
			// measured from the start of the buffer.
			int preset			= BitConverter.ToInt32(temp, 4);
			int presetSize		= BitConverter.ToInt32(temp, 8);
			int platform		= BitConverter.ToInt32(temp, 12);
			int platformSize	= BitConverter.ToInt32(temp, 16);

			StringBuilder sb = new StringBuilder();

			for(int i = preset; i < preset + presetSize; i++)
			{
				char ascii = (char)temp[i];
				// Each byte is widened to a char and zero bytes are skipped, so the ID strings
				// carry no NUL padding.
				if(ascii != 0) sb.Append(ascii);
			}

			PresetID = sb.ToString();
			sb.Remove(0,sb.Length);

			for(int i = platform; i < platform + platformSize; i++)
			{
				char ascii = (char)temp[i];
				if(ascii != 0) sb.Append(ascii);
			}

			PlatformID = sb.ToString();
		}
	}
}
