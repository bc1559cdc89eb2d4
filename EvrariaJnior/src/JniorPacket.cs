/*
 * Reads and writes one framed packet: a big-endian 16-bit size and CRC, then Size bytes whose
 * first byte is the command and whose rest is the payload. Parse checks the CRC over those bytes,
 * then strips the command byte so Data holds only the payload. ToArray writes the frame back out
 * with an extra leading byte. PacketEventArgs carries one packet to event handlers.
 */
using System;
using System.IO;
using System.Net;

namespace Evraria.Jnior
{
	public class JniorPacket
	{
		private DateTime _receivedTime;
		private ushort _size;
		private ushort _crc;
		private JniorPacketsTypes _command;
		private byte []_data;
		private object _packet;

		public JniorPacket()
		{

		}

		public void Parse(BinaryReader br)
		{
			_receivedTime = DateTime.Now;
			// Example: bytes 00 05 give 5 on a little-endian host; the cast back to UInt16 keeps
			// sizes above 0x7FFF positive.
			Size = (UInt16)IPAddress.NetworkToHostOrder(br.ReadInt16());
			Crc = (UInt16)IPAddress.NetworkToHostOrder(br.ReadInt16());
			Data = br.ReadBytes(Size);
			Crc16 crc = new Crc16();
			// The CRC covers all Size bytes, command byte included.
			UInt16 computedCrc = crc.computeCRC(Data);
			if(Crc != computedCrc)
			{
				Console.WriteLine("crc failed");
			}
			// Needs Size of at least 1. Example: bytes 0B 41 42 give ReadRegistry and Data 41 42,
			// while Size stays 3.
			Command = (JniorPacketsTypes)Data[0];
			Array.Copy(Data, 1, Data, 0, Data.Length-1);
			Array.Resize(ref _data, _data.Length-1);
		}

		public DateTime ReceivedTime
		{
			get
			{
				return _receivedTime;
			}
		}

		public ushort Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		public ushort Crc
		{
			get
			{
				return _crc;
			}
			set
			{
				_crc = value;
			}
		}

		public JniorPacketsTypes Command
		{
			get
			{
				return _command;
			}
			set
			{
				_command = value;
			}
		}

		public byte []Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		public object Packet
		{
			get
			{
				return _packet;
			}
			set
			{
				_packet = value;
			}
		}

		public byte[] ToArray()
		{
			byte[] data = null;
			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					// Parse starts at the size field, so it does not read this byte.
					bw.Write((byte)1);
					bw.Write((ushort)IPAddress.HostToNetworkOrder((short)Size));
					bw.Write((ushort)IPAddress.HostToNetworkOrder((short)Crc));
					bw.Write((byte)Command);
					bw.Write(Data);
					data = ms.ToArray();
				}
			}
			return data;
		}
	}

	public class PacketEventArgs : EventArgs 
	{
		JniorPacket _packet;
		public PacketEventArgs(JniorPacket packet)
		{
			_packet = packet;
		}

		public JniorPacket GetPacket()
		{
			return _packet;
		}
	}
}
