/*
 * Defines several peer-to-peer message kinds, each pairing a type number from GetMessageType with
 * a factory whose Create returns a fresh instance, and a ToBinary/FromBinary pair that writes and
 * reads its body through StreamHelper. The body layout is not self-describing. Fields go out in a
 * fixed order, and feature checks on VersionWeatherTyping.InstanceApp decide whether some of them
 * appear, so sender and receiver must pass the same checks or every later field is read out of
 * place. GameInfo carries the match Rule, and PlayerInfo carries a player's appearance and input
 * setup, mapping between long and short built-in layout names. PreAction marks which optional
 * fields follow with a bit mask, and Cancel, ShutUp and Restart carry no body.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using System.IO;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Resource;
using static com.garvilin.WeatherTyping.model.Status;

namespace com.garvilin.WeatherTyping.model
{
    /// <summary>
    /// Each factory here has one job: Create returns a new, empty message of its kind, ready for
    /// FromBinary to fill.
    /// </summary>
    public class P2PMessageGameInfoFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageGameInfo(); }
    }

    public class P2PMessageGameInfo : P2PMessage
    {
        /// <summary>
        /// Type number that identifies GameInfo on the wire; the message kinds defined with a body
        /// in this file use 3, 4, 7, 8, 9 and 10.
        /// </summary>
        public const int MessageType = 3;
        public int Version { get; set; }
        public bool Host { get; set; }
        public Rule? Rule { get; set; }

        public override int GetMessageType()
        {
            return MessageType;
        }

        /// <summary>
        /// Writes Version, the word list author and name, and the host flag as 1 or 0. Then comes
        /// the fixed rule block, then the extended rule fields only when the rule-V4 check passes.
        /// Rule, WordAuthor and WordName must be set before sending.
        /// </summary>
        protected override void ToBinary(BinaryWriter writer)
        {
            StreamHelper.PutInt(writer, Version);
            StreamHelper.PutString(writer, Rule!.WordAuthor!);
            StreamHelper.PutString(writer, Rule.WordName!);
            StreamHelper.PutInt(writer, Host ? 1 : 0);

            {
                // Rule に元は3種類あったのを、2種類にしてる
                // 3種目（type=2）のように受け取れるように補正をしてる
                StreamHelper.PutShort(writer, 3);
                StreamHelper.PutInt(writer, 3);
                StreamHelper.PutInt(writer, Rule.Words);
                // WinAll goes out as 0 for TotalPoint and 1 for Word; FromBinary maps 0 back to
                // TotalPoint and any other number to Word.
                if(Rule.WinAll == model.Rule.WinAllType.TotalPoint)
                {
                    StreamHelper.PutInt(writer, 0);
                }else if(Rule.WinAll == model.Rule.WinAllType.Word)
                {
                    StreamHelper.PutInt(writer, 1);
                }
            }
            // The extended rule fields must be read under the same check in FromBinary, in this
            // order: language, both accuracy limits, then wait time.
            if (VersionWeatherTyping.InstanceApp.EnableRuleV4())
            {
                {
                    StreamHelper.PutString(writer, Rule.WordLanguage!);
                    StreamHelper.PutInt(writer, Rule.AccuracyLimitTotal);
                    StreamHelper.PutInt(writer, Rule.AccuracyLimitWord);
                    StreamHelper.PutInt(writer, Rule.WaitTime);
                }

            }
        }

        /// <summary>
        /// Builds a new Rule on every read, so no earlier rule values survive, and reads the fields
        /// back in the exact order ToBinary wrote them.
        /// </summary>
        protected override void FromBinary(BinaryReader reader, int len)
        {
            Rule = new Rule();
            Version = StreamHelper.GetInt(reader);
            Rule.WordAuthor = StreamHelper.GetString(reader);
            Rule.WordName = StreamHelper.GetString(reader);
            Host = StreamHelper.GetInt(reader) == 1;
            {
                // The short and the first int of the rule block are read and discarded, matching
                // the two fixed values ToBinary writes.
                StreamHelper.GetShort(reader);
                StreamHelper.GetInt(reader);
                Rule.Words = StreamHelper.GetInt(reader);
                Rule.WinAll = StreamHelper.GetInt(reader) == 0 ? model.Rule.WinAllType.TotalPoint : model.Rule.WinAllType.Word;
            }
            if (VersionWeatherTyping.InstanceApp.EnableRuleV4())
            {
                {
                    Rule.WordLanguage = StreamHelper.GetString(reader);
                    Rule.AccuracyLimitTotal = StreamHelper.GetInt(reader);
                    Rule.AccuracyLimitWord = StreamHelper.GetInt(reader);
                    Rule.WaitTime = StreamHelper.GetInt(reader);
                }
            }
            else
            {
                // Without the extended fields the rule falls back to no accuracy limits and a 500
                // wait time, the same numbers the Rule constructor sets. WordLanguage becomes an
                // empty string rather than staying null.
                Rule.WordLanguage = "";
                Rule.AccuracyLimitTotal = 0;
                Rule.AccuracyLimitWord = 0;
                Rule.WaitTime = 500;
            }
        }

        public override string ToString()
        {
            return "GameInfo:PlayerID[" + PlayerID + "]";
        }
    }

    public class P2PMessagePlayerInfoFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessagePlayerInfo(); }
    }

    public class P2PMessagePlayerInfo : P2PMessage
    {
        public const int MessageType = 4;
        public string? PlayerName { get; set; }
        public Color? PlayerColor { get; set; }
        public int Handicap { get; set; }
        public int Level { get; set; }
        public string? InputMethodName { get; set; }
        public string? InputMethodAuthor { get; set; }
        public int InputMethodVersion { get; set; }
        public Dictionary<string, double?>? InputMethodWeight { get; set; }
        public byte[]? KeyCustom { get; set; }
        public byte[]? InputCustom { get; set; }
        public string? InputKeyboardName { get; set; }
        public string? InputKeyboardAuthor { get; set; }
        public int InputKeyboardVersion { get; set; }

        public override int GetMessageType()
        {
            return MessageType;
        }

        /// <summary>
        /// Writes the optional name, the color as text, handicap and level. Then comes the input
        /// method, as author and name, or as one ID string when the author check fails, followed by
        /// the weights, two byte blocks and, with the plugin check, the keyboard identity.
        /// FromBinary mirrors each check in the same order.
        /// </summary>
        protected override void ToBinary(BinaryWriter writer)
        {
            if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo())
            {
                StreamHelper.PutString(writer, PlayerName!);
            }
            StreamHelper.PutString(writer, PlayerColor!.ToString());
            StreamHelper.PutInt(writer, Handicap);
            StreamHelper.PutInt(writer, Level);

            // Without the plugin feature, the built-in QwertyJP and DvorakJP names are sent as
            // Qwerty and Dvorak. The rename is stored back into InputMethodName, so after sending
            // the object itself holds the short name, and the keyboard-flag branches below test
            // for that short name.
            if (!VersionWeatherTyping.InstanceApp.IMPlugin() && InputMethodAuthor == KnownSignature.GarvilinSystem)
            {
                if (InputMethodName == "QwertyJP")
                {
                    InputMethodName = "Qwerty";
                }
                else if (InputMethodName == "DvorakJP")
                {
                    InputMethodName = "Dvorak";
                }
            }

            if (VersionWeatherTyping.InstanceApp.EnableInputMethodAuthor())
            {
                StreamHelper.PutString(writer, InputMethodAuthor!);
                StreamHelper.PutString(writer, InputMethodName!);
                if (VersionWeatherTyping.InstanceApp.IMPlugin())
                {
                    StreamHelper.PutInt(writer, InputMethodVersion);
                }
            }
            else
            {
                // When the author feature is off, author and name are folded into one ID string
                // that FromBinary splits again with the matching FromID helpers.
                StreamHelper.PutString(writer, VersionWeatherTyping.InputMethodIDFromAuthorName(InputMethodAuthor!, InputMethodName!));
            }

            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                // The weight list is prefixed by its count, then one name and one scaled int per
                // entry.
                StreamHelper.PutInt(writer, InputMethodWeight!.Count());
                foreach (var item in InputMethodWeight!)
                {
                    StreamHelper.PutString(writer, item.Key);
                    // Weights travel as tenths in an int: 1.25 becomes (int)12.5 = 12 and comes
                    // back as 1.2, so anything finer than one decimal place is lost.
                    StreamHelper.PutInt(writer, (int)(item.Value * 10));
                }
            }

            // For the built-in Qwerty and Dvorak layouts, older peers expect a one-byte keyboard
            // flag: 0 for the KB106 layout and 1 for anything else. It takes the place of the
            // KeyCustom bytes; FromBinary reads the first of the two byte fields back as
            // KeyCustom, so the peer reads this flag as KeyCustom.
            if (!VersionWeatherTyping.InstanceApp.IMPlugin() && InputMethodAuthor == KnownSignature.GarvilinSystem && InputMethodName == "Qwerty")
            {
                // Example: a built-in Qwerty player on the KB106 layout sends the single byte 0;
                // on any other layout the byte is 1, which FromBinary turns into KB101.
                if (InputKeyboardName == ResourceManager.Instance.GetString("KB106"))
                {
                    StreamHelper.PutBytes(writer, new byte[] { 0 });
                }
                else
                {
                    StreamHelper.PutBytes(writer, new byte[] { 1 });
                }
            }
            else if (!VersionWeatherTyping.InstanceApp.IMPlugin() && InputMethodAuthor == KnownSignature.GarvilinSystem && InputMethodName == "Dvorak")
            {
                if (InputKeyboardName == ResourceManager.Instance.GetString("KB106"))
                {
                    StreamHelper.PutBytes(writer, new byte[] { 0 });
                }
                else
                {
                    StreamHelper.PutBytes(writer, new byte[] { 1 });
                }
            }
            else
            {
                StreamHelper.PutBytes(writer, KeyCustom!);
            }
            // InputCustom is always written as the second byte block, whatever went into the
            // first.
            StreamHelper.PutBytes(writer, InputCustom!);
            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                StreamHelper.PutString(writer, InputKeyboardAuthor!);
                StreamHelper.PutString(writer, InputKeyboardName!);
                StreamHelper.PutInt(writer, InputKeyboardVersion);
            }
        }

        /// <summary>
        /// Reads the fields in ToBinary's order. When the plugin feature is off, it fills in what
        /// such senders never send: keyboard author, version and name, and the longer built-in
        /// layout names.
        /// </summary>
        protected override void FromBinary(BinaryReader reader, int len)
        {
            if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo())
            {
                PlayerName = StreamHelper.GetString(reader);
            }
            PlayerColor = new Color(StreamHelper.GetString(reader));
            Handicap = StreamHelper.GetInt(reader);
            Level = StreamHelper.GetInt(reader);

            if (VersionWeatherTyping.InstanceApp.EnableInputMethodAuthor())
            {
                InputMethodAuthor = StreamHelper.GetString(reader);
                InputMethodName = StreamHelper.GetString(reader);
                // Without the plugin feature no input method version arrives, so it is set here: 2
                // for the built-in JISかな method when the shift-kana feature is on, 1 otherwise.
                if (VersionWeatherTyping.InstanceApp.IMPlugin())
                {
                    InputMethodVersion = StreamHelper.GetInt(reader);
                }
                else
                {
                    if (VersionWeatherTyping.InstanceApp.EnableInputShiftKana() && InputMethodAuthor == "Garvilin System" && InputMethodName == "JISかな")
                    {
                        InputMethodVersion = 2;
                    }
                    else
                    {
                        InputMethodVersion = 1;
                    }
                }
            }
            else
            {
                string id = StreamHelper.GetString(reader);
                InputMethodAuthor = VersionWeatherTyping.InputMethodAuthorFromID(id);
                InputMethodName = VersionWeatherTyping.InputMethodNameFromID(id);
                // An ID-only sender carries no version, so version 1 is assumed.
                InputMethodVersion = 1;
            }

            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                var c = StreamHelper.GetInt(reader);
                InputMethodWeight = new Dictionary<string, double?>();
                for (var i = 0; i < c; i++)
                {
                    // Each weight is divided by 10.0 back to its decimal value; a repeated name in
                    // the list makes Dictionary.Add throw.
                    InputMethodWeight.Add(StreamHelper.GetString(reader), StreamHelper.GetInt(reader) / 10.0);
                }
            }
            // The first byte block lands in KeyCustom even when the sender wrote the one-byte
            // keyboard flag there; the built-in branches below turn it back into a keyboard name.
            KeyCustom = StreamHelper.GetBytes(reader);
            InputCustom = StreamHelper.GetBytes(reader);
            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                InputKeyboardAuthor = StreamHelper.GetString(reader);
                InputKeyboardName = StreamHelper.GetString(reader);
                InputKeyboardVersion = StreamHelper.GetInt(reader);
            }
            else
            {
                InputKeyboardAuthor = KnownSignature.GarvilinSystem;
                InputKeyboardVersion = 1;
                // Reverses the sender's mapping. Qwerty becomes QwertyJP, and a missing, empty or
                // zero first byte selects KB106 while any other byte selects KB101. KeyCustom is
                // then emptied so the flag byte is not taken as custom key data.
                if (InputMethodAuthor == "Garvilin System" && InputMethodName == "Qwerty")
                {
                    InputMethodName = "QwertyJP";
                    if (KeyCustom == null || KeyCustom.Length == 0 || KeyCustom[0] == 0)
                    {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                    }
                    else
                    {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB101");
                    }
                    KeyCustom = new byte[0];
                }
                else if (InputMethodAuthor == "Garvilin System" && InputMethodName == "Dvorak")
                {
                    InputMethodName = "DvorakJP";
                    if (KeyCustom == null || KeyCustom.Length == 0 || KeyCustom[0] == 0)
                    {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                    }
                    else
                    {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB101");
                    }
                    KeyCustom = new byte[0];
                }
                else
                {
                    // Any other input method without the plugin feature is assumed to use the
                    // KB106 layout, and its KeyCustom bytes are kept as received.
                    InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                }
            }
        }

        public override string ToString()
        {
            return "PlayerInfo:PlayerID[" + PlayerID + "]:PlayerName[" + PlayerName + "]";
        }
    }

    public class P2PMessageActionFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageAction(); }
    }

    public class P2PMessageWordFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageWord(); }
    }

    public class P2PMessageCancelFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageCancel(); }
    }

    /// <summary>
    /// Cancel, ShutUp and Restart carry no body: ToBinary writes nothing and FromBinary reads
    /// nothing, so they differ only in their type number.
    /// </summary>
    public class P2PMessageCancel : P2PMessage
    {
        public const int MessageType = 7;

        public override int GetMessageType()
        {
            return MessageType;
        }

        protected override void ToBinary(BinaryWriter writer)
        {
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
        }

        public override string ToString()
        {
            return "Cancel:PlayerID[" + PlayerID + "]";
        }
    }

    public class P2PMessageShutUpFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageShutUp(); }
    }

    public class P2PMessageShutUp : P2PMessage
    {
        public const int MessageType = 8;

        public override int GetMessageType()
        {
            return MessageType;
        }

        protected override void ToBinary(BinaryWriter writer)
        {
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
        }

        public override string ToString()
        {
            return "ShutUp:PlayerID[" + PlayerID + "]";
        }
    }

    public class P2PMessageRestartFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessageRestart(); }
    }

    public class P2PMessageRestart : P2PMessage
    {
        public const int MessageType = 9;

        public override int GetMessageType()
        {
            return MessageType;
        }

        protected override void ToBinary(BinaryWriter writer)
        {
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
        }

        public override string ToString()
        {
            return "Restart:PlayerID[" + PlayerID + "]";
        }
    }

    public class P2PMessagePreActionFactory : P2PMessageFactory
    {
        public P2PMessage Create() { return new P2PMessagePreAction(); }
    }

    /// <summary>
    /// Sends a partial input update in which each of the three fields is optional; a null field is
    /// left out of the body entirely.
    /// </summary>
    public class P2PMessagePreAction : P2PMessage
    {
        public const int MessageType = 10;
        public override int GetMessageType()
        {
            return MessageType;
        }
        public bool? IsMiss { get; set; }
        public string? InputString { get; set; }
        public int? Position { get; set; }

        protected override void ToBinary(BinaryWriter writer)
        {
            // Presence mask: bit 2 for IsMiss, bit 1 for InputString, bit 0 for Position. Example:
            // IsMiss false, no string and Position 5 give 4 | 0 | 1 = 5, then a short 0 and the
            // int 5 follow.
            var s = (IsMiss != null ? 1 : 0) << 2 | (InputString != null ? 1 : 0) << 1 | (Position != null ? 1 : 0);
            StreamHelper.PutShort(writer, (ushort)s);
            if (IsMiss != null)
            {
                StreamHelper.PutShort(writer, (ushort)(IsMiss == true ? 1 : 0));
            }
            if (InputString != null)
            {
                StreamHelper.PutString(writer, InputString);
            }
            if (Position != null)
            {
                StreamHelper.PutInt(writer, (int)Position);
            }
        }
        /// <summary>
        /// All three fields are reset to null first, so a field absent from the mask never keeps a
        /// value from an earlier read. Fields are then read in mask-bit order 4, 2, 1, matching
        /// ToBinary.
        /// </summary>
        protected override void FromBinary(BinaryReader reader, int len)
        {
            InputString = null;
            Position = null;
            IsMiss = null;
            var s = StreamHelper.GetShort(reader);
            if ((s & 0x4) == 0x4)
            {
                // Only 1 reads as a miss; any other number reads as false.
                IsMiss = StreamHelper.GetShort(reader) == 1 ? true : false;
            }
            if ((s & 0x2) == 0x2)
            {
                InputString = StreamHelper.GetString(reader);
            }
            if ((s & 0x1) == 0x1)
            {
                Position = StreamHelper.GetInt(reader);
            }
        }
        public override string ToString()
        {
            return "PreAction:PlayerID[" + PlayerID + "]:IsMiss:"+(IsMiss!=null?IsMiss.Value.ToString():"")+":InputString["+InputString+"]:Position["+(Position!=null?Position.Value.ToString():"")+"]";
        }
    }
}
