#nullable enable
using System.Collections.Generic;
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Net;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.model
{
    /// <summary>
    /// A player's keys of one frame, with the active time they took. ToBinary and FromBinary
    /// write and read the same fields in the same order.
    /// </summary>
    public class P2PMessageAction : P2PMessage
    {
        public const int MessageType = 5;
        public int Frame { get; set; }
        /// <summary>
        /// Active time since the player's previous action, in milliseconds.
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// Time since the previous frame, in milliseconds; sent as 16 bits.
        /// </summary>
        public int TimeDelta { get; set; }
        public int Composite { get; set; }
        /// <summary>
        /// Each input packs the key in bits 0-15, the command kind in bits 16-23 and, with the
        /// input method plugin, the result from bit 24.
        /// </summary>
        public List<int>? Input { get; set; }
        public string? InputString { get; set; }
        public int? Position { get; set; }

        public override int GetMessageType()
        {
            return MessageType;
        }

        protected override void ToBinary(BinaryWriter writer)
        {
            StreamHelper.PutInt(writer, Frame);
            StreamHelper.PutInt(writer, Time);
            StreamHelper.PutShort(writer, (ushort)TimeDelta);
            StreamHelper.PutShort(writer, (ushort)Composite);
            StreamHelper.PutInt(writer, Input!.Count);
            foreach (int input in Input)
            {
                StreamHelper.PutInt(writer, input);
            }
            // The typed string and position come with the input method plugin. Both peers must
            // agree on IMPlugin, since the length depends on it.
            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                // Presence bits: 1 for InputString, 0 for Position.
                StreamHelper.PutShort(writer, (ushort)((InputString != null ? 1 : 0) << 1 | (Position != null ? 1 : 0)));
                if (InputString != null)
                {
                    StreamHelper.PutString(writer, InputString);
                }
                if (Position != null)
                {
                    StreamHelper.PutInt(writer, (int)Position);
                }
            }
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
            Frame = StreamHelper.GetInt(reader);
            Time = StreamHelper.GetInt(reader);
            TimeDelta = (short)StreamHelper.GetShort(reader);
            Composite = (short)StreamHelper.GetShort(reader);
            int count = StreamHelper.GetInt(reader);
            Input = new List<int>();
            for (int i = 0; i < count; i++)
            {
                Input.Add(StreamHelper.GetInt(reader));
            }
            InputString = null;
            Position = null;
            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                var s = StreamHelper.GetShort(reader);
                if ((s & 0x2) == 0x2)
                {
                    InputString = StreamHelper.GetString(reader);
                }
                if ((s & 0x1) == 0x1)
                {
                    Position = StreamHelper.GetInt(reader);
                }
            }
        }

        public override string ToString()
        {
            return "Action:PlayerID[" + PlayerID + "]:Frame[" + Frame + "]:Time[" + Time + "]:Input[" + string.Join(",", Input ?? new List<int>()) + "]";
        }
    }
}
