/*
 * Sends MIDI output through one Windows multimedia device opened without a callback. Open gets the
 * handle and Close resets and closes it. The send and volume methods pass _midiout as it stands,
 * so they belong between Open and Close.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace com.garvilin.Common.Sound
{
    public class MIDIOut
    {
        private UInt32 _mididevice;
        private IntPtr _midiout = (IntPtr)0;

        public MIDIOut(UInt32 mididevice)
        {
            _mididevice = mididevice;
        }

        public void Open()
        {
            UInt32 rt = Win32MIDI.midiOutOpen(ref _midiout, _mididevice, (IntPtr)0, (IntPtr)0, 0);
            if (rt != Win32MIDI.MMSYSERR_NOERROR)
            {
                LogWriter.Instance.Out("MIDIOut:Open:" + rt.ToString(), LogWriter.LogLevel.Error);
                throw new Exception(ResourceManager.Instance.GetString("MIDIOut_OpenError"));
            }
        }

        public void Close()
        {
            if (_midiout != (IntPtr)0)
            {
                Win32MIDI.midiOutReset(_midiout);
                Win32MIDI.midiOutClose(_midiout);
                _midiout = (IntPtr)0;
            }
        }

        public void SendShortMessage(int state, int channel, int data1, int data2)
        {
            // State and channel are ORed into the low byte, and data1 and data2 are shifted into
            // the next two bytes. For example, state 0x90, channel 1, data1 60 and data2 100 give
            // 0x00643C91.
            UInt32 code = (UInt32)(state | channel | (data1 << 8));
            code |= (UInt32)(data2 << 16);
            Win32MIDI.midiOutShortMsg(_midiout, code);
        }

        public void SendLongMessage(Win32MIDI.MIDIHDR header)
        {
            // The header is prepared before midiOutLongMsg and unprepared only after the loop sees
            // bit 0 of dwFlags set.
            Win32MIDI.midiOutPrepareHeader(_midiout, ref header, (UInt32)Marshal.SizeOf(typeof(Win32MIDI.MIDIHDR)));
            Win32MIDI.midiOutLongMsg(_midiout, ref header, (UInt32)Marshal.SizeOf(typeof(Win32MIDI.MIDIHDR)));
            while ((header.dwFlags & 1u) == 0) { };
            Win32MIDI.midiOutUnprepareHeader(_midiout, ref header, (UInt32)Marshal.SizeOf(typeof(Win32MIDI.MIDIHDR)));
        }

        public void SetVolume(double left, double right)
        {
            // Right goes in the high 16 bits and left in the low 16. Each side scales 0.0–1.0 onto
            // 0–65535, so left 0.5 and right 1.0 give 0xFFFF7FFF.
            Win32MIDI.midiOutSetVolume(_midiout, (UInt32)(right * 65535) * 65536 + (UInt32)(left * 65535));
        }
    }
}
