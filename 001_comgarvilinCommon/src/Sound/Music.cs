using com.garvilin.Common.Resource;
using System;
using System.Collections.Generic;
using System.Text;

namespace com.garvilin.Common.Sound
{
    public class Music
    {
        public enum EventType
        {
            typeMeta = 0,
            typeSysEx = 1,
            typeNoteOff = 2,
            typeNoteOn = 3,
            typeKeyPressure = 4,
            typeCtrlChange = 5,
            typeProgChange = 6,
            typeChannelPreasure = 7,
            typePitchCange = 8,
        }

        /// <summary>
        /// Values count up from 0 in declaration order. From typeChannelPrefix on, they differ from
        /// a file's meta bytes (end of track is 0x2F there but 10 here), so filling MusicEvent.Meta
        /// needs a translation.
        /// </summary>
        public enum MetaType
        {
            typeSequence = 0,
            typeText,
            typeCopyright,
            typeTrackName,
            typeInstName,
            typeSong,
            typeMarker,
            typeQueue,
            typeChannelPrefix,
            typePort,
            typeEndOfTrack,
            typeSetTempo,
            typeSMPTE,
            typeMeter,
            typeKey,
            typeInvalid,
        }

        public string Title { get; set; }
        public string Copyright { get; set; }
        public int TimeUnit { get; set; }
        /// <summary>
        /// Each entry maps an absolute tick to (numerator, denominator), with the denominator
        /// already expanded from its power of two.
        /// </summary>
        public List<KeyValuePair<int, KeyValuePair<int, int>>> NotesBases { get; set; }
        /// <summary>
        /// Each entry maps an absolute tick to a signed key signature: sharps above zero, flats
        /// below.
        /// </summary>
        public List<KeyValuePair<int, int>> Keys { get; set; }
        /// <summary>
        /// Each entry maps an absolute tick to microseconds per quarter note; when the list is
        /// empty, DEFAULT_TEMPO (120 beats per minute) applies throughout.
        /// </summary>
        public List<KeyValuePair<int, int>> Tempos { get; set; }
        public List<MusicTrack> MusicTracks { get; set; }
        public const int DEFAULT_TEMPO = 500000;
        public const int DEFAULT_NOTES = 4;
        public const int DEFAULT_BASE = 4;

        public Music()
        {
            NotesBases = new List<KeyValuePair<int, KeyValuePair<int, int>>>();
            Keys = new List<KeyValuePair<int, int>>();
            Tempos = new List<KeyValuePair<int, int>>();
            MusicTracks = new List<MusicTrack>();
        }

        /// <summary>
        /// Replaces any existing tracks with size new empty ones; a size of 0 leaves none.
        /// </summary>
        public void InitMusicTrack(int size)
        {
            MusicTracks.Clear();
            for (int i = 0; i < size; ++i)
            {
                MusicTracks.Add(new MusicTrack());
            }
        }

        public void UpdateMusicTrack()
        {
            // times[j] is the running sum of track j's deltas, i.e. its absolute tick, so changes
            // from different tracks share one time line.
            int[] times = new int[MusicTracks.Count];
            for (int j = 0; j < MusicTracks.Count; ++j)
            {
                times[j] = 0;
            }
            int tnum = 0;
            for (int j = 0; j < MusicTracks.Count; ++j)
            {
                for (int i = 0; i < MusicTracks[j].Events.Count; ++i)
                {
                    MusicEvent e = MusicTracks[j].Events[i];
                    times[j] += e.Delta;
                    Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                    if (e.Event == EventType.typeMeta && e.Meta == MetaType.typeTrackName)
                    {
                        // In track 0, the first name is taken as the title. A second name there
                        // means track 0 names the tracks in turn: the first name moves from Title
                        // to track 0, and later names go to tracks 1, 2 and so on. For names A, B
                        // and C, the tracks become A, B and C and Title ends up null.
                        if (j == 0)
                        {
                            if (tnum == 0)
                            {
                                Title = enc.GetString(e.Data);
                            }
                            else
                            {
                                if (tnum == 1)
                                {
                                    MusicTracks[0].Name = Title;
                                    Title = null;
                                }
                                MusicTracks[tnum].Name = enc.GetString(e.Data);
                            }
                            tnum++;
                        }
                        else
                        {
                            MusicTracks[j].Name = enc.GetString(e.Data);
                        }
                    }
                    if (e.Event == EventType.typeMeta && e.Meta == MetaType.typeCopyright)
                    {
                        Copyright = enc.GetString(e.Data);
                    }
                    if (e.Event == EventType.typeMeta && e.Meta == MetaType.typeMeter)
                    {
                        // Data[1] is a power of two, so bytes 6 and 3 give a 6/8 meter.
                        NotesBases.Add(new KeyValuePair<int, KeyValuePair<int, int>>(times[j], new KeyValuePair<int, int>(e.Data[0], (int)Math.Pow(2, e.Data[1]))));
                    }
                    if (e.Event == EventType.typeMeta && e.Meta == MetaType.typeKey)
                    {
                        // The byte is read as signed, so 0xFD becomes -3.
                        Keys.Add(new KeyValuePair<int, int>(times[j], (sbyte)e.Data[0]));
                    }
                    if (e.Event == EventType.typeMeta && e.Meta == MetaType.typeSetTempo)
                    {
                        // The three bytes are big-endian; 07 A1 20 gives 500000.
                        Tempos.Add(new KeyValuePair<int, int>(times[j], (e.Data[2] + (e.Data[1] << 8) + (e.Data[0] << 16))));
                    }
                }
            }
            // A null or empty title, including one cleared by the track-name rule, falls back to
            // the localized MusicNo_Title string.
            if(Title==null || Title=="")
            {
                Title = ResourceManager.Instance.GetString("MusicNo_Title");
            }
            // Sorting by tick merges the changes gathered track by track into one time order,
            // which TickToTime and TimeToTick rely on.
            NotesBases.Sort((x, y) => x.Key - y.Key);
            Keys.Sort((x, y) => x.Key - y.Key);
            Tempos.Sort((x, y) => x.Key - y.Key);
        }

        public class MusicTrack
        {
            public const int INVALID_CHANNEL = -1;
            public string Name { get; set; }
            public int Channel { get; set; }
            public List<MusicEvent> Events { get; set; }

            public MusicTrack()
            {
                Name = "";
                Channel = INVALID_CHANNEL;
                Events = new List<MusicEvent>();
            }
        }

        public class MusicEvent
        {
            public Int32 Delta { get; set; }
            public Int32 State { get; set; }
            public EventType Event { get; set; }
            public MetaType Meta { get; set; }
            public Int32 Channel { get; set; }
            public Byte[] Data { get; set; }

            public MusicEvent()
            {
                Delta = 0;
                State = 0;
                Event = EventType.typeMeta;
                // The default of typeInvalid means an event whose Meta is never set matches none
                // of the meta cases in UpdateMusicTrack.
                Meta = MetaType.typeInvalid;
                Channel = 0;
                Data = null;
            }
        }

        /// <summary>
        /// For each span before tick, adds the span length times (microseconds per quarter / 1000 /
        /// TimeUnit) ms per tick, then adds the remainder at the tempo in force. For example, with
        /// TimeUnit 480 and tempos 500000 at tick 0 and 250000 at tick 960, tick 1440 gives 960 ×
        /// 500/480 = 1000 plus 480 × 250/480 = 250, so 1250 ms.
        /// </summary>
        public double TickToTime(int tick)
        {
            double time = 0;
            int btick = 0;
            int ntick = DEFAULT_TEMPO;
            bool end = false;
            foreach (KeyValuePair<int, int> tempo in Tempos)
            {
                if (tempo.Key < tick)
                {
                    time += (ntick / 1000.0) / TimeUnit * (tempo.Key - btick);
                    ntick = tempo.Value;
                    btick = tempo.Key;
                }
                else
                {
                    time += (ntick / 1000.0) / TimeUnit * (tick - btick);
                    end = true;
                    break;
                }
            }
            if (!end)
            {
                time += (ntick / 1000.0) / TimeUnit * (tick - btick);
            }
            return time;
        }

        /// <summary>
        /// Walks the same spans in reverse: ttime is when the next tempo change begins, and once
        /// that reaches time, the rest is converted at the current tempo and truncated to int. With
        /// the TickToTime example, 1250 ms reaches tick 960 at 1000 ms and then adds 250 × 480/250
        /// = 480 ticks, giving 1440.
        /// </summary>
        public int TimeToTick(double time)
        {
            int tick = 0;
            int tempo = DEFAULT_TEMPO;
            double btime = 0;
            bool end = false;
            foreach (KeyValuePair<int, int> t in Tempos)
            {
                double ttime = btime + ((tempo / 1000.0) / TimeUnit)*(t.Key-tick);
                if (ttime < time)
                {
                    tick = t.Key;
                    btime = ttime;
                    tempo = t.Value;
                }
                else
                {
                    tick += (int)((TimeUnit / (tempo / 1000.0)) * (time - btime));
                    end = true;
                    break;
                }
            }
            if(!end)
            {
                tick += (int)((TimeUnit / (tempo / 1000.0)) * (time - btime));
            }
            return tick;
        }
    }

    public class MusicReaderFormatException : Exception
    {
        /// <summary>
        /// Takes its message from the localized MusicReader_FormatError resource string.
        /// </summary>
        public MusicReaderFormatException()
            : base(ResourceManager.Instance.GetString("MusicReader_FormatError"))
        {
        }

        public MusicReaderFormatException(string message)
            : base(message)
        {
        }

        public MusicReaderFormatException(string message, Exception inner_exception)
            : base(message, inner_exception)
        {
        }
    }

    public class MusicReaderNotSupportException : Exception
    {
        /// <summary>
        /// Takes its message from the localized MusicReader_NotSupport resource string.
        /// </summary>
        public MusicReaderNotSupportException()
            : base(ResourceManager.Instance.GetString("MusicReader_NotSupport"))
        {
        }

        public MusicReaderNotSupportException(string message)
            : base(message)
        {
        }

        public MusicReaderNotSupportException(string message, Exception inner_exception)
            : base(message, inner_exception)
        {
        }
    }
}
