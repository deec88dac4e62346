/*
 * Exercises the native library through its managed wrapper: the entry point's handshake check, the
 * keyboard queue, and the Filter and getCheck functions. The static constructor runs the shared
 * setup and then Initialize once, so every test calls through the same function table on Native.
 * The keyboard test expects the queue to be empty when it starts, and leaves it empty again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using com.garvilin.Common;
using com.garvilin.Common.Util;
using Xunit;

namespace Tests.Native
{
    public class CommonNativeTests
    {
        /// <summary>
        /// Comes from the native library itself and feeds one key event into the queue that
        /// getKeyboard drains. It lets the test queue keys without a real keyboard.
        /// </summary>
        [DllImport("CommonNative.dll")]
        static extern void pushKey(int vk, int pressed);

        static readonly CommonNative Native = new CommonNative();

        static CommonNativeTests()
        {
            TestSetup.Init();
            Native.Initialize();
        }

        [Fact]
        public void EntryPointRefusesWrongSignature()
        {
            IntPtr init = Marshal.AllocHGlobal(8), table = Marshal.AllocHGlobal(Marshal.SizeOf<CommonNative.FuncTable>());
            // The parameter block is valid in size, but its signature is one off from the expected
            // value, so the only mismatch is the signature.
            Marshal.StructureToPtr(new CommonNative.InitParam { size = 8, signature = CommonNative.Signature + 1 }, init, false);
            // The table's first int holds its own size, as the native side expects.
            Marshal.WriteInt32(table, Marshal.SizeOf<CommonNative.FuncTable>());
            Assert.NotEqual(0, CommonNative.EntryPoint(init, table));
            Marshal.FreeHGlobal(init);
            Marshal.FreeHGlobal(table);
        }

        [Fact]
        public void GetKeyboardReturnsQueuedKeysInOrder()
        {
            pushKey((int)KeyCode.Escape, 1);
            pushKey((int)KeyCode.LeftShift, 0);
            IntPtr p = IntPtr.Zero;
            int count = 0;
            // On return, p points at count KeyData structs laid out back to back, which is why the
            // second one is read at an offset of one struct size.
            Native.Functions.getKeyboard(ref p, ref count);
            Assert.Equal(2, count);
            var first = Marshal.PtrToStructure<CommonNative.KeyData>(p);
            var second = Marshal.PtrToStructure<CommonNative.KeyData>(p + Marshal.SizeOf<CommonNative.KeyData>());
            Assert.Equal((KeyCode.Escape, true), (first.VirtualKey, first.Pressed));
            Assert.Equal((KeyCode.LeftShift, false), (second.VirtualKey, second.Pressed));
            // The first read consumed both events, so a second read reports nothing.
            Native.Functions.getKeyboard(ref p, ref count);
            Assert.Equal(0, count);
        }

        /// <summary>
        /// Uses the two-call pattern. The first call passes a null buffer and gets the required
        /// size. The second call fills a buffer of that size and may report a smaller final size,
        /// so only that many bytes are kept.
        /// </summary>
        static byte[] Filter(byte[] data, bool save)
        {
            long size = 0;
            Assert.Equal(0, Native.Functions.Filter(2, data, data.Length, null, ref size, save));
            var output = new byte[size];
            Assert.Equal(0, Native.Functions.Filter(2, data, data.Length, output, ref size, save));
            return output.Take((int)size).ToArray();
        }

        [Fact]
        public void FilterRoundTripsAndCheckFollowsEveryByte()
        {
            // Holds 300 bytes of i*7 truncated to a byte. For example, i=37 gives 259, which
            // stores as 3.
            var data = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            var saved = Filter(data, true);
            Assert.NotEqual(data, saved);
            Assert.Equal(data, Filter(saved, false));

            var check = new byte[CommonNative.CheckSize];
            var changed = new byte[CommonNative.CheckSize];
            Assert.Equal(0, Native.Functions.getCheck(2, data, data.Length, check, check.Length));
            // Flips the low bit of one byte in the middle of the data, so the check must change
            // for a single-bit change.
            data[150] ^= 1;
            Native.Functions.getCheck(2, data, data.Length, changed, changed.Length);
            Assert.NotEqual(check, changed);
        }
    }
}
