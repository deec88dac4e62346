/*
 * Receives MIDI input from one Windows multimedia device. Open registers CallBack as a function
 * callback and starts input. CallBack unpacks each short data message into OnEvent, and Close
 * stops, resets and closes the device. Events arrive only between Open and Close.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace com.garvilin.Common.Sound
{
    public class MIDIIn
    {
        private UInt32 _mididevice;
        private IntPtr _midiin = (IntPtr)0;
        /// <summary>
        /// Kept in a field so the delegate stays reachable while the driver holds the function
        /// pointer made from it; if the delegate were collected, the driver would call into freed
        /// code.
        /// </summary>
        private Win32MIDI.CallBackDelegate _callback;

        public delegate void EventCallBack(int state, int data1, int data2);

        public event EventCallBack OnEvent;

        public MIDIIn(UInt32 mididevice)
        {
            _mididevice = mididevice;
        }

        public void Open()
        {
            _callback = new Win32MIDI.CallBackDelegate(CallBack);
            UInt32 rt = Win32MIDI.midiInOpen(ref _midiin, _mididevice, Marshal.GetFunctionPointerForDelegate(_callback), (IntPtr)0, Win32MIDI.CALLBACK_FUNCTION);
            if (rt != Win32MIDI.MMSYSERR_NOERROR)
            {
                LogWriter.Instance.Out("MIDIIn:Open:midiInOpen:" + rt.ToString(), LogWriter.LogLevel.Error);
                throw new Exception(ResourceManager.Instance.GetString("MIDIIn_OpenError"));
            }
            Win32MIDI.midiInStart(_midiin);
            if (rt != Win32MIDI.MMSYSERR_NOERROR)
            {
                LogWriter.Instance.Out("MIDIIn:Open:midiInStart" + rt.ToString(), LogWriter.LogLevel.Error);
                throw new Exception(ResourceManager.Instance.GetString("MIDIIn_OpenError"));
            }
        }

        public void Close()
        {
            if (_midiin != (IntPtr)0)
            {
                Win32MIDI.midiInStop(_midiin);
                Win32MIDI.midiInReset(_midiin);
                Win32MIDI.midiInClose(_midiin);
                // Zeroing the handle makes a second Close do nothing.
                _midiin = (IntPtr)0;
                _callback = null;
            }
        }

        private void CallBack(IntPtr hdrvr, UInt32 uMsg, UInt32 dwUser, UInt32 dw1, UInt32 dw2)
        {
            // Messages other than MM_MIM_DATA are dropped, and so is data that arrives with no
            // OnEvent subscriber.
            if (uMsg == Win32MIDI.MM_MIM_DATA)
            {
                if (OnEvent != null)
                {
                    // The status byte is the low byte and the two data bytes sit above it. For
                    // example, dw1 0x00403C90 gives message 0x90, data1 0x3C and data2 0x40.
                    int message = (int)(dw1 & 0xff);
                    int data1 = (int)((dw1 >> 8) & 0xff);
                    int data2 = (int)((dw1 >> 16) & 0xff);
                    OnEvent(message, data1, data2);
                }
            }
        }
    }
}
