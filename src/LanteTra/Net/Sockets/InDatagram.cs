/*
 * Wraps a received datagram's bytes with a read cursor. Each Read method decodes the value at the
 * cursor with BitConverter and advances it by the value's size, while Seak and SeakRelstive move
 * the cursor directly.
 */
using System;

namespace LanteTra.Net.Sockets
{
	public class InDatagram {
		public int length;
		private bool _processed = false;
		public byte[] data;
		public byte type;

		public bool processed {
			get { return _processed; }
			set {
				// Sticky flag: once set to true it stays true, and later assignments of false are
				// ignored.
				_processed = _processed || value;
			}
		}

		private int readPointer = 0;
		public void Seak (int offset)
		{
			readPointer = offset;
		}

		public void SeakRelstive (int offset)
		{
			readPointer += offset;
		}

		public int ReadInt ()
		{
			int value = BitConverter.ToInt32 (data, readPointer);
			readPointer += 4;
			return value;
		}

		public ushort ReadUShort ()
		{
			ushort value = BitConverter.ToUInt16 (data, readPointer);
			readPointer += 2;
			return value;
		}

		public short ReadShort ()
		{
			short value = BitConverter.ToInt16 (data, readPointer);
			readPointer += 2;
			return value;
		}

		public float ReadFloat ()
		{
			float value = BitConverter.ToSingle (data, readPointer);
			readPointer += 4;
			return value;
		}

		public byte ReadByte ()
		{
			readPointer++;
			return data [readPointer - 1];
		}
	
	}
}
