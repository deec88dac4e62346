/*
 * Loads the function table of CommonNative.dll and maps native key codes to int codes. Initialize
 * copies a sized, signed InitParam and an empty FuncTable into unmanaged memory, calls EntryPoint
 * with both pointers, and on a zero result reads the table back into Functions. From then on, the
 * delegates in Functions are how the native sound, keyboard, filter, check, random and idle
 * routines are reached. Functions stays empty until Initialize succeeds, so calls through it must
 * come after that.
 */
using com.garvilin.Common.Log;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace com.garvilin.Common
{
    public class CommonNative
    {
        /// <summary>
        /// Initialize copies this into InitParam.signature, so the native side receives it together
        /// with the struct size.
        /// </summary>
        public static int Signature = 343342430;
        public static int CheckSize = 32;

        /// <summary>
        /// Initialize fills both fields before marshalling; size comes from Marshal.SizeOf, so any
        /// layout change here changes the size the native side is told.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
        public struct InitParam
        {
            public int size;
            public int signature;
        }

        /// <summary>
        /// Pack = 4 keeps the UIntPtr right after the four uints with no padding, so the struct
        /// matches the native record.
        /// </summary>
        /// <summary>
        /// One key press or release as getKeyboard hands it over: the game's key code and a
        /// four-byte flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KeyData
        {
            public Util.KeyCode VirtualKey;
            /// <summary>
            /// Any nonzero value from native code reads as true.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool Pressed;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DIDEVICEOBJECTDATA
        {
            public uint dwOfs, dwData, dwTimeStamp, dwSequence;
            /// <summary>
            /// UIntPtr is pointer-sized, so the struct is 20 bytes in a 32-bit process and 24 in a
            /// 64-bit one.
            /// </summary>
            public UIntPtr uAppData;
        }

        /// <summary>
        /// Each delegate field is marshalled as one function pointer, in order after size. The
        /// order must therefore match the native table exactly, and adding, removing or reordering
        /// a field shifts every later entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
        public struct FuncTable
        {
            public int size;
            public CommonNative.FuncCreate create;
            public CommonNative.FuncDestroy destroy;
            public CommonNative.FuncSoundCreate soundCreate;
            public CommonNative.FuncSoundPlay soundPlay;
            public CommonNative.FuncSoundStop soundStop;
            public CommonNative.FuncSoundDestroy soundDestroy;
            public CommonNative.FuncGetKeyboard getKeyboard;
            public CommonNative.FuncFilter Filter;
            public CommonNative.FuncGetCheck getCheck;
            public CommonNative.FuncRandom random;
            public CommonNative.FuncHookIdle hookidle;
            public CommonNative.FuncUnhookIdle unhookidle;
            public CommonNative.FuncGetIdle getidle;
        }

        /// <summary>
        /// Initialize treats a zero return as success and any other value as failure.
        /// </summary>
        [DllImport("CommonNative.dll", EntryPoint = "EntryPoint", CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 EntryPoint(IntPtr initParam, IntPtr funcTable);

        public static CommonNative Instance { get; set; }
        /// <summary>
        /// Every delegate field here is null until Initialize succeeds.
        /// </summary>
        public CommonNative.FuncTable Functions;

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncCreate(IntPtr wnd = default(IntPtr));
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FuncDestroy();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncSoundCreate([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string file, Int32 pan);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncSoundPlay([MarshalAs(UnmanagedType.LPWStr)] string name);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncSoundStop([MarshalAs(UnmanagedType.LPWStr)] string name);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FuncSoundDestroy([MarshalAs(UnmanagedType.LPWStr)] string name);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncGetKeyboard(ref IntPtr keys, ref int size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncFilter(Int32 version, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2), In]Byte[] input, Int64 input_size, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), Out]Byte[] output, ref Int64 output_size, Boolean save);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncGetCheck(Int32 version, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2), In]Byte[] input, Int32 input_size, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), Out]Byte[] output, Int32 output_size);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate Int64 FuncRandom(ref ulong n);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FuncHookIdle();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FuncUnhookIdle();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int FuncGetIdle();

        /// <summary>
        /// EntryPoint takes raw pointers, so both structs go through AllocHGlobal blocks; the
        /// FuncTable block carries only its size.
        /// </summary>
        public void Initialize()
        {
            CommonNative.InitParam initParam = new CommonNative.InitParam();
            initParam.size = Marshal.SizeOf(typeof(CommonNative.InitParam));
            initParam.signature = CommonNative.Signature;
            IntPtr pinit = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CommonNative.InitParam)));
            Marshal.StructureToPtr(initParam, pinit, false);

            Functions = new CommonNative.FuncTable();
            Functions.size = Marshal.SizeOf(typeof(CommonNative.FuncTable));
            IntPtr pfunc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CommonNative.FuncTable)));
            Marshal.StructureToPtr(Functions, pfunc, false);

            Int64 ret = CommonNative.EntryPoint(pinit, pfunc);
            // A nonzero result is logged in hex and becomes an exception, and Functions then still
            // holds the empty table.
            if (ret != 0)
            {
                LogWriter.Instance.Out("CommonNative:Initialize:" + ret.ToString("x"), LogWriter.LogLevel.Error);
                throw new Exception("Failed to initialize.");
            }
            // PtrToStructure turns each function pointer in the block into a delegate, so this
            // read has to happen before the block is freed below.
            Functions = (CommonNative.FuncTable)Marshal.PtrToStructure(pfunc, typeof(CommonNative.FuncTable));
            Marshal.FreeHGlobal(pinit);
            Marshal.FreeHGlobal(pfunc);
        }

        /// <summary>
        /// Keys are native codes and values are int codes. Several native codes share a value (219
        /// and 220 both give 422, 0x2A and 0x36 both give 1024), so the map cannot be inverted
        /// one-to-one. Looking up an absent code with the indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<uint, int> NativeKeyMap = new Dictionary<uint, int>() {
            { 82, 1 }, { 79, 2 }, { 80, 3 }, { 81, 4 }, { 75, 5 }, { 76, 6 }, { 77, 7 }, { 71, 8 }, { 72, 9 }, { 73, 10 }, { 55, 11 }, { 78, 12 }, { 74, 13 }, { 181, 14 }, { 83, 15 }, { 0x8d, 16 }, { 0x9c, 17 },
            { 11, 100 }, { 2, 101 }, { 3, 102 }, { 4, 103 }, { 5, 104 }, { 6, 105 }, { 7, 106 }, { 8, 107 }, { 9, 108 }, { 10, 109 }, 
            { 0x1e, 200 }, { 0x30, 201 }, { 0x2e, 202 }, { 0x20, 203 }, { 0x12, 204 }, { 0x21, 205 }, { 0x22, 206 }, { 0x23, 207 }, { 0x17, 208 }, { 0x24, 209 },
            { 0x25, 210 }, { 0x26, 211 }, { 0x32, 212 }, { 0x31, 213 }, { 0x18, 214 }, { 0x19, 215 }, { 0x10, 216 }, { 0x13, 217 }, { 0x1F, 218 }, { 0x14, 219 },
            { 0x16, 220 }, { 0x2F, 221 }, { 0x11, 222 }, { 0x2D, 223 }, { 0x15, 224 }, { 0x2C, 225 },
            { 0x3B, 300 }, { 0x3C, 301 }, { 0x3D, 302 }, { 0x3E, 303 }, { 0x3F, 304 }, { 0x40, 305 }, { 0x41, 306 }, { 0x42, 307 },
            { 0x43, 308 }, { 0x44, 309 }, { 0x57, 310 }, { 0x58, 311 },
            { 14, 400 }, { 15, 401 }, { 28, 402 }, { 197, 403 }, { 58, 404 }, { 0x94, 406 }, { 0x70, 405 }, { 1, 407 }, { 0x79, 408 }, { 0x7B, 409 }, { 0x39, 410 }, { 0xc9, 411 }, { 0xd1, 412 }, { 0xcf, 413 },
            { 0xc7, 414 }, { 0xcb, 415 }, { 0xc8, 416 }, { 0xcd, 417 }, { 0xd0, 418 }, { 183, 419 }, { 210, 420 }, { 211, 421 }, { 219, 422 }, { 220, 422 }, { 221, 425 }, 
            { 0x45, 423 }, { 0x46, 424 }, { 12, 500 }, { 144, 501 }, { 125, 502 }, { 145, 503 }, { 26, 504 }, { 39, 505 }, { 0x92, 506 }, { 27, 507 }, { 0x33, 508 }, { 0x34, 509 }, { 0x35, 510 }, { 0x2b, 511 }, { 13, 512 },
            { 40, 513 }, { 41, 514 }, { 0x2A, 1024 }, { 0x36, 1024 }, { 0x1d, 2048 }, { 0x9d, 2048 }, { 0x38, 4096 }, { 0xb8, 131072 }, { 0x56, 515 }, { 0x73, 516 }, { 0x7E, 517 } };
    }
}
