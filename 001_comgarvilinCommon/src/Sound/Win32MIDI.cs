using System;
using System.Runtime.InteropServices;
using System.Security;

namespace com.garvilin.Common.Sound
{
	/// <summary>
	/// Win32MIDI.
	/// </summary>
	public class Win32MIDI
	{
		//============================================================
		// Constants
		//============================================================
		/// <summary>
		/// Maximum MIDI device name size
		/// </summary>
		public const int MAXPNAMELEN 		= 32;

		/// <summary>
		/// No error, MMSYSERR_NOERROR is returned. 
		/// </summary>
		public static uint MMSYSERR_NOERROR = 0;

		/// <summary>
		/// Opening MIDI input device. 
		/// </summary>
		public static uint MM_MIM_OPEN = 0x3C1;
		/// <summary>
		/// Closing MIDI input device. 
		/// </summary>
		public static uint MM_MIM_CLOSE	= 0x3C2;
		/// <summary>
		/// MIDI message received. 
		/// </summary>
		public static uint MM_MIM_DATA = 0x3C3;
		/// <summary>
		/// MIDI system exclusive message was received.
		/// </summary>
		public static uint MM_MIM_LONGDATA = 0x3C4;
		/// <summary>
		/// Invalid MIDI message received. 
		/// </summary>
		public static uint MM_MIM_ERROR = 0x3C5;
		/// <summary>
		/// Invalid MIDI system exclusive message was received.
		/// </summary>
		public static uint MM_MIM_LONGERROR = 0x3C6;

		/// <summary>
		/// Opening MIDI output device. 
		/// </summary>
		public static uint MM_MOM_OPEN = 0x3C7;
		/// <summary>
		/// Closing MIDI output device. 
		/// </summary>
		public static uint MM_MOM_CLOSE = 0x3C8;
		/// <summary>
		/// Returning a DoneMidiHdr structure to the client. 
		/// </summary>
		public static uint MM_MOM_DONE = 0x3C9;

		/// <summary>
		/// Flag mask. 
		/// </summary>
		public static uint CALLBACK_TYPEMASK = 0x70000;
		/// <summary>
		/// No callback. 
		/// </summary>
		public static uint CALLBACK_NULL = 0x0;
		/// <summary>
		/// dwCallback is a window handle. 
		/// </summary>
		public static uint CALLBACK_WINDOW = 0x10000;
		/// <summary>
		/// Callback is a thread ID. 
		/// </summary>
		public static uint CALLBACK_TASK = 0x20000;
		/// <summary>
		/// dwCallback is a procedure address. 
		/// </summary>
		public static uint CALLBACK_FUNCTION = 0x30000;
		/// <summary>
		/// This callback type is the same as the CALLBACK_TASK type. 
		/// </summary>
		public static uint CALLBACK_THREAD = CALLBACK_TASK;
		/// <summary>
		/// dwCallback is an event handle.
		/// </summary>
		public static uint CALLBACK_EVENT = 0x50000;

		/// <summary>
		/// Supports volume control. 
		/// </summary>
		public static uint MIDICAPS_VOLUME = 0x1;
		/// <summary>
		/// Supports separate left and right volume control. 
		/// </summary>
		public static uint MIDICAPS_LRVOLUME = 0x2;
		/// <summary>
		/// This constant has been deprecated. 
		/// </summary>
		public static uint MIDICAPS_CACHE = 0x4;
		/// <summary>
		/// Driver supports MIDI stream output through the midiStreamOut function family. 
		/// </summary>
		public static uint MIDICAPS_STREAM = 0x8;

		//============================================================
		// Declarations
		//============================================================

		public delegate void CallBackDelegate(IntPtr hdrvr, uint uMsg, uint dwUser, uint dw1, uint dw2);

		//============================================================
		// Struct
		//============================================================
		/// <summary>
		/// Describes a MIDI input device.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct MIDIINCAPS
		{ 
			// Manufacturer's identifier 
			public ushort wMid;
			// Product identifier 
			public ushort wPid;
			// Version of the driver
			public uint vDriverVersion;
			// Product name
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAXPNAMELEN)]
			public string szPname;
			// Optional functionality supported by the device
			public uint	dwSupport;
		} 

		/// <summary>
		/// Describes a MIDI output device.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct MIDIOUTCAPS
		{
			// Manufacturer's identifier
			public ushort wMid; 
			// Product identifier
			public ushort wPid; 
			// Version of the driver
			public uint vDriverVersion; 
			// Product name (NULL-terminated string)
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAXPNAMELEN)]
			public string szPname;
			// MIDI device type
			public ushort wTechnology; 
			// Number of internal voices supported by the device if it is an internal synthesizer
			public ushort wVoices; 
			// Maximum number of simultaneous notes that can be played by an internal synthesizer
			public short wNotes; 
			// Channels that an internal synthesizer device responds to
			public ushort wChannelMask; 
			// Optional functionality supported by the device
			public uint	dwSupport; 
		} 

		/// <summary>
		/// Describes a MIDI header.
		/// </summary>
		public struct MIDIHDR
		{
			// byte ptr to actual buffer
			public IntPtr	lpData;
			// length of data in data buffer
			public uint	dwBufferLength;
			// bytes returned to client
			public uint	dwBytesRecorded;
			// for client's use
			public IntPtr dwUser;
			// assorted flags (see defines)
			public uint	dwFlags;
			// reserved; must be null
			public IntPtr lpNext;
			// reserved for driver
			public IntPtr reserved;
			// Callback offset into buffer
			public uint	dwOffset;
		    // Reserved for MMSYSTEM.
			public IntPtr dwReserved;
		}
		//============================================================
		// Functions
		//============================================================

		/// <summary>
		/// Opens the specified MIDI input device for recording.
		/// </summary>
		/// <param name="lphMidiIn">IntPtr</param>
		/// <param name="uDeviceID">Device ID</param>
		/// <param name="dwCallback">IntPtr</param>
		/// <param name="dwCallbackInstance">IntPtr</param>
		/// <param name="dwFlags">uint</param>
		/// <returns>Result code.</returns>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInOpen(
			ref IntPtr lphMidiIn,
			uint uDeviceID,
			IntPtr dwCallback,
			IntPtr dwCallbackInstance,
			uint dwFlags
		);

		/// <summary>
		/// Closes the specified MIDI input device.
		/// </summary>
		/// <param name="hmi">IntPtr</param>
		/// <returns>Result code.</returns>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity()]
		public static extern uint midiInClose(
			IntPtr hmi
		);

		/// <summary>
		/// Stops input on the given MIDI input device and marks all pending buffers as done. 
		/// Any pending buffers are marked as done and returned to the application.
		/// </summary>
		/// <param name="hmi">IntPtr</param>
		/// <returns>Result code.</returns>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInReset(
			IntPtr hmi
		);

		/// <summary>
		/// Retrieves the number of MIDI input devices present .
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInGetNumDevs();

		/// <summary>
		/// Queries a specified MIDI output device to determine its capabilities.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutGetDevCapsW(
			uint uDeviceID,
			ref MIDIOUTCAPS pmoc,
			uint cbmoc
		);

		/// <summary>
		/// Sets the volume for the specified MIDI output device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutSetVolume(
			IntPtr hmo,
			uint dwVolume
		);

		/// <summary>
		/// Opens the specified MIDI output device for playback. 
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutOpen(
			ref IntPtr phmo,
			uint uDeviceID,
			IntPtr dwCallback,
			IntPtr dwInstance,
			uint fdwOpen
		);

		/// <summary>
		/// Closes the specified MIDI output device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutClose(
			IntPtr hmo
		);

		/// <summary>
		/// Turns off all notes on all MIDI channels for the specified MIDI output device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutReset(
			IntPtr hmo
		);

		/// <summary>
		/// Prepares a buffer for MIDI output. 
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutPrepareHeader(
			IntPtr hmo,
			ref MIDIHDR pmh,
			uint cbmh
		);

		/// <summary>
		/// Cleans up the preparation performed by the midiOutPrepareHeader function.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutUnprepareHeader(
			IntPtr hmo,
			ref MIDIHDR pmh,
			uint cbmh
		);

		/// <summary>
		/// Sends a short MIDI message to the specified MIDI output device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutShortMsg(
			IntPtr hmo,
			uint dwMsg
		);

		/// <summary>
		/// Sends a system-exclusive MIDI message to the specified MIDI output device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutLongMsg(
			IntPtr hmo,
			ref MIDIHDR pmh, 
			uint cbmh
		);

		/// <summary>
		/// Retrieves the number of MIDI output devices present in the system.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiOutGetNumDevs();

		/// <summary>
		/// Queries a specified MIDI input device to determine its capabilities.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInGetDevCapsW(
			uint uDeviceID,
			ref MIDIINCAPS pmic,
			uint cbmic
		);

		/// <summary>
		/// Starts input on the specified MIDI input device.
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInStart(
			IntPtr hmi
		);

		/// <summary>
		/// Stops MIDI input on the specified MIDI input device. 
		/// </summary>
		[DllImport("winmm.dll")]
		[SuppressUnmanagedCodeSecurity]
		public static extern uint midiInStop(
			IntPtr hmi
		);
	}
}
