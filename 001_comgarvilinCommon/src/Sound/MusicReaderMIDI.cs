using System;
using System.IO;
using System.Linq;
using System.Text;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.Sound
{
	/// <summary>
	/// Music Reading Class for MIDI.
	/// 
	/// ※Support Format-0/1
	/// Playing ChannelPreasure EventType may not work well...
	/// </summary>
	public class MusicReaderMIDI : IMusicReader
	{
		//============================================================
		// Constants
		//============================================================
		//============================================================
		// Constants:public
		//============================================================

		//============================================================
		// Constants:private
		//============================================================
		/// <summary>
		/// Number of channel
		/// </summary>
		private const int MAX_CHANNEL = 16;

		//============================================================
		// Variables
		//============================================================
		//============================================================
		// Variables:private
		//============================================================
		/// <summary>
		/// MIDI Format Version
		/// </summary>
		private int _version			= 0;

		//============================================================
		// Functions
		//============================================================
		//============================================================
		// Functions:public
		//============================================================
		/// <summary>
		/// Constructor
		/// </summary>
		public MusicReaderMIDI()
		{
		}

		/// <summary>
		/// Read music file
		/// </summary>
		/// <param name="music">Music</param>
		/// <param name="reader">Input Stream</param>
		public void Read(Music music, Stream reader)
		{
			// Read MusicTrack Information.
			ReadHeader(music, reader);

			// Read MusicTrack.
			ReadTrack(music, reader);

			// Convert Format0.
			if(_version == 0)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Convert 0->1", LogWriter.LogLevel.typeInfo);
				ConvertFormat0(music);
			}

			// Update Use Flag.
			music.UpdateMusicTrack();
		}

		/// <summary>
		/// Read header
		/// </summary>
		/// <param name="music">Music</param>
		/// <param name="reader">Input Stream</param>
		public void ReadHeader(Music music, Stream reader)
		{
			// Signature
			byte[] signature = new byte[4];
			// Only the Stream.Read call checks the count it returns; a short read leaves zero
			// bytes at the end of the signature, so the comparison below fails and the format
			// error is thrown.
			reader.Read(signature, 0, signature.Count());
			if(string.Compare(Encoding.ASCII.GetString(signature), 0, "MThd", 0, 4) != 0)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Invalid Signature", LogWriter.LogLevel.typeError);
				throw new MusicReaderFormatException();
			}

			// Header Size
			int size = ReadInt(reader, 4);
			// The MIDI header body is at least 6 bytes: format, track count and time unit, 2 bytes
			// each.
			if(size < 6)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Invalid HederSize:" + size, LogWriter.LogLevel.typeError);
				throw new MusicReaderFormatException();
			}

			// File Version
			_version = ReadInt(reader, 2);
			// Format 2 and above are rejected. Formats 0 and 1 pass, and format 0 is changed into
			// format 1 after reading.
			if(_version > 1)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Invalid Version:" + _version, LogWriter.LogLevel.typeError);
				throw new MusicReaderNotSupportException();
			}

			// Track Count
			int trackCount = ReadInt(reader, 2);
			// The track list is sized from the header here, and ReadTrack reads exactly this many
			// MTrk chunks; other chunks are skipped.
			music.InitMusicTrack(trackCount);

			// TimeUnit[ppqn]
			music.TimeUnit = ReadInt(reader, 2);
			// A value with its top bit set marks SMPTE timing instead of ticks
			// per quarter note. That timing mode is not supported.
			if((music.TimeUnit & 0x8000) != 0)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Invalid TimeUnit:" + music.TimeUnit, LogWriter.LogLevel.typeError);
				throw new MusicReaderNotSupportException();
			}

			// Unknown Data
			for(int i = 6; i < size; i++)
			{
				byte[] data = new byte[1];
				ReadBytes(reader, data, 1);
			}
		}

		/// <summary>
		/// Read track
		/// </summary>
		/// <param name="music">Music</param>
		/// <param name="reader">Input Stream</param>
		public void ReadTrack(Music music, Stream reader)
		{
			byte[] signature = new byte[4];

			for(int n = 0; n < music.MusicTracks.Count; n++)
			{
				int state = 0;
				int memoryAddress = 0;

				// Signature
				ReadBytes(reader, signature, signature.Count());

				// Track Size
				int trackSize = ReadInt(reader, 4);
				// A chunk that is not "MTrk" has its body skipped and does not count as a track.
				if(string.Compare(Encoding.ASCII.GetString(signature), 0, "MTrk", 0, 4) != 0)
				{
					for(int i = 0; i < trackSize; i++)
					{
						byte[] data = new byte[1];
						ReadBytes(reader, data, 1);
					}
					n--;
					continue;
				}

				int num = 0;
				// memoryAddress counts bytes used inside this chunk. It must grow by exactly one
				// for every byte read, or the length check below goes wrong.
				while(trackSize > memoryAddress)
				{
					// Check
					if(trackSize <= memoryAddress)
					{
						LogWriter.Instance.Out("MusicReaderMIDI:ReadHeader:Invalid TrackSize:" + trackSize + ":" + memoryAddress, LogWriter.LogLevel.typeError);
						throw new MusicReaderFormatException();
					}

					// Musix Event
					Music.MusicEvent musicEvent = new Music.MusicEvent();

					// Delta Time
					musicEvent.Delta = ReadLength(reader, ref memoryAddress);

					// State
					int fixState = -1;
					musicEvent.State = ReadInt(reader, 1);
					memoryAddress++;
					// A status byte has its top bit set. Only channel statuses are remembered for
					// running status; meta and SysEx statuses do not change the remembered value.
					if((musicEvent.State & 0x80) != 0)
					{
						// 0x80: Channel Message
						// 0xff: Meta Data
						// 0xf0: System Exlusive Data
						// 0xf7: System Exlusive Data Continue
						if(musicEvent.State != 0xff && musicEvent.State != 0xf0 && musicEvent.State != 0xf7)
						{
							state = musicEvent.State;
						}
					}
					else
					{
						// メッセージからチャネルまでを省略したものは直前のメッセージがそのまま適応されます。
						fixState = musicEvent.State;
						musicEvent.State = state;
					}

					int dataBit = 0;
					if(musicEvent.State == 0xff)
					{
						// Data is meta.
						musicEvent.Event = Music.EventType.typeMeta;

						// Meta Type
						int type = ReadInt(reader, 1);
						memoryAddress++;
						switch(type)
						{
						case 0x00:musicEvent.Meta = Music.MetaType.typeSequence;
								break;
						case 0x01:musicEvent.Meta = Music.MetaType.typeText;
								break;
						case 0x02:musicEvent.Meta = Music.MetaType.typeCopyright;
								break;
						case 0x03:musicEvent.Meta = Music.MetaType.typeTrackName;
								break;
						case 0x04:musicEvent.Meta = Music.MetaType.typeInstName;
								break;
						case 0x05:musicEvent.Meta = Music.MetaType.typeSong;
								break;
						case 0x06:musicEvent.Meta = Music.MetaType.typeMarker;
								break;
						case 0x07:musicEvent.Meta = Music.MetaType.typeQueue;
								break;
						case 0x20:musicEvent.Meta = Music.MetaType.typeChannelPrefix;
								break;
						case 0x2F:musicEvent.Meta = Music.MetaType.typeEndOfTrack;
								break;
						case 0x51:musicEvent.Meta = Music.MetaType.typeSetTempo;
								break;
						case 0x54:musicEvent.Meta = Music.MetaType.typeSMPTE;
								break;
						case 0x58:musicEvent.Meta = Music.MetaType.typeMeter;
								break;
						case 0x59:musicEvent.Meta = Music.MetaType.typeKey;
								break;
						default:musicEvent.Meta = Music.MetaType.typeInvalid;
								break;
						}

						// Data Bit Length
						dataBit = ReadLength(reader, ref memoryAddress);
					}
					else if(musicEvent.State == 0xf0 || musicEvent.State == 0xf7)
					{
						// Data is system exlusive data.
						musicEvent.Event = Music.EventType.typeSysEx;
						musicEvent.Meta = Music.MetaType.typeInvalid;

						// Data Bit Length
						dataBit = ReadLength(reader, ref memoryAddress);
					}
					else
					{
						// Data is channel message.
						musicEvent.Meta = Music.MetaType.typeInvalid;
						// Low nibble is the channel (0-15). The high nibble chooses the message
						// kind and decides the data length.
						musicEvent.Channel = musicEvent.State & 0x0F;
						musicEvent.State = musicEvent.State & 0xF0;

						// Event Type
						switch(musicEvent.State)
						{
						case 0x80:musicEvent.Event = Music.EventType.typeNoteOff;
									dataBit = 2;
									break;
						case 0x90:musicEvent.Event = Music.EventType.typeNoteOn;
									dataBit = 2;
									break;
						case 0xA0:musicEvent.Event = Music.EventType.typeKeyPressure;
									dataBit = 2;
									break;
						case 0xB0:musicEvent.Event = Music.EventType.typeCtrlChange;
									dataBit = 2;
									break;
						case 0xC0:musicEvent.Event = Music.EventType.typeProgChange;
									dataBit = 1;
									break;
						case 0xD0:musicEvent.Event = Music.EventType.typeChannelPreasure;
									dataBit = 1;
									break;
						case 0xE0:musicEvent.Event = Music.EventType.typePitchCange;
									dataBit = 2;
									break;
						}

						// The first channel message in a track sets the track's channel, and later
						// messages do not change it.
						if(music.MusicTracks[n].Channel == -1)
						{
							// Set Track Channel
							music.MusicTracks[n].Channel = musicEvent.Channel;
						}
					}

					// Store Data
					int memoryPos = (fixState != -1) ? 1 : 0;
					// This rejects a data length that would read past the end of the chunk. For
					// example, trackSize 20 at memoryAddress 18 with dataBit 3 fails, because 3 >
					// 2.
					if(dataBit < memoryPos || dataBit - memoryPos > trackSize - memoryAddress)
					{
						LogWriter.Instance.Out("MusicReaderMIDI:ReadTrack:Invalid DataLength:" + dataBit + ":" + trackSize + ":" + memoryAddress, LogWriter.LogLevel.typeError);
						throw new MusicReaderFormatException();
					}
					musicEvent.Data = new byte[dataBit];
					if(fixState != -1)
					{
						musicEvent.Data[0] = (byte)fixState;
					}
					for(int i = memoryPos; i < dataBit; i++)
					{
						byte[] data = new byte[1];
						ReadBytes(reader, data, 1);
						musicEvent.Data[i] = data[0];
						memoryAddress++;
					}

					// Store Event
					music.MusicTracks[n].Events.Add(musicEvent);

					// Count
					num++;
				}
			}
		}
		
		//============================================================
		// Functions:protected
		//============================================================
		//============================================================
		// Functions:private
		//============================================================
		/// <summary>
		/// Convert Foramt-0 to Format-1
		/// </summary>
		/// <param name="music">Music</param>
		private void ConvertFormat0(Music music)
		{
			// Check
			if(music.MusicTracks.Count == 0)
			{
				return;
			}
			// Format 0 has exactly one track. Any other count is treated as a bad file.
			if(music.MusicTracks.Count != 1)
			{
				throw new MusicReaderFormatException();
			}

			// Backup Original Track Data
			Music.MusicTrack track = music.MusicTracks[0];

			// Create Format-1 Track
			music.MusicTracks.Clear();
			// Each slot holds the ticks that have passed since that channel's last event. For
			// example, a ch0 event with delta 10 followed by a ch1 event with delta 5 gives ch1 an
			// absolute delta of 15.
			int[] deltaTime = new int[MAX_CHANNEL];
			foreach(Music.MusicEvent eve in track.Events)
			{
				// Tracks are indexed by channel, so tracks are created for every channel up to and
				// including this event's channel, even channels that are never used.
				while(music.MusicTracks.Count <= eve.Channel)
				{
					// Create New Track (Channel No is chnage event.)
					music.MusicTracks.Add(new Music.MusicTrack()
					{
						Channel = music.MusicTracks.Count
					});
				}

				// Other Channel Delta Time
				for(int i = 0; i < MAX_CHANNEL; i++)
				{
					if(i != eve.Channel)
					{
						// Time that passes on other channels is added to each channel's pending
						// count, so that its next event keeps its absolute time.
						deltaTime[i] += eve.Delta;
					}
				}

				// Event Delta Time
				eve.Delta += deltaTime[eve.Channel];
				deltaTime[eve.Channel] = 0;

				// Store Event
				music.MusicTracks[eve.Channel].Events.Add(eve);
			}
		}

		/// <summary>
		/// Read Int Data
		/// </summary>
		/// <param name="reader">Input Stream</param>
		/// <param name="size">Read Size(byte)</param>
		/// <returns>int data</returns>
		private int ReadInt(Stream reader, int size)
		{
			int result = 0;
			byte[] data = new byte[4];
			try
			{
				ReadBytes(reader, data, size);
			}
			catch(Exception e)
			{
				LogWriter.Instance.Out("MusicReaderMIDI:ReadInt:" + e.Message, LogWriter.LogLevel.typeError);
				LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.typeError);
				throw new MusicReaderFormatException();
			}
			for(int i = 0; i < size; i++)
			{
				// Big-endian. For example, bytes 01 E0 with size 2 give 0x01E0 = 480. At most 4
				// bytes fit in the buffer.
				result += data[i] << 8 * (size - i - 1);
			}
			return result;
		}

		/// <summary>
		/// Read Length Data
		/// </summary>
		/// <param name="reader">Input Stream</param>
		/// <param name="offset">Memory Address</param>
		/// <returns>Length Data</returns>
		private int ReadLength(Stream reader, ref int offset)
		{
			int result = 0;
			int length;
			int count = 0;
			do
			{
				// A variable-length quantity has at most 4 bytes, which gives 28 bits (max
				// 0x0FFFFFFF), so a longer run counts as corrupt.
				if(++count > 4)
				{
					LogWriter.Instance.Out("MusicReaderMIDI:ReadLength:Invalid Length", LogWriter.LogLevel.typeError);
					throw new MusicReaderFormatException();
				}
				length = ReadInt(reader, 1);
				offset++;

				// Make Length
				result = (result << 7) + (length & 0x7f);
			}
			while((length & 0x80) != 0);
			return result;
		}

		/// <summary>
		/// Read Bytes
		/// </summary>
		/// <param name="reader">Input Stream</param>
		/// <param name="data">Buffer</param>
		/// <param name="size">Read Size(byte)</param>
		private void ReadBytes(Stream reader, byte[] data, int size)
		{
			int offset = 0;
			while(offset < size)
			{
				// Stream.Read may return fewer bytes than asked for, so the read repeats until
				// size is reached. A return of 0 means the stream ended before the value was
				// complete.
				int count = reader.Read(data, offset, size - offset);
				if(count <= 0)
				{
					LogWriter.Instance.Out("MusicReaderMIDI:ReadBytes:Unexpected End Of Stream", LogWriter.LogLevel.typeError);
					throw new MusicReaderFormatException();
				}
				offset += count;
			}
		}
	}
}
