/*
 * Builds outgoing datagrams in a fixed 512-byte buffer: driver id at bytes 0-7, check code at 8-9,
 * type at 10 and payload from 11. Reset comes first, then SetType and the Write methods;
 * GetDatargamm then stamps id and code and returns the whole buffer, with GetLength giving the
 * bytes used.
 */
using System;
using UnityEngine;

namespace LanteTra.Net.Sockets
{
	public class DatagrammBuilder {
		public bool used;
		private byte [] data;
		private int pointer;
		internal UDP_Client manager;
		private int slot;

		internal DatagrammBuilder (int slot)
		{
			this.slot = slot;
			used = false;
			data = new byte[512];
			pointer = 0;
		}

		public void Reset ()
		{
			// Skips the 11 header bytes; the constructor leaves the position at 0, where payload
			// writes would overwrite the header.
			pointer = 11;
		}
		
		public DatagrammBuilder SetType (byte datagrammType)
		{
			data [10] = datagrammType;
			return this;
		}
		
		public DatagrammBuilder WriteByte (byte value)
		{
			data [pointer] = value;
			pointer += 1;
			return this;
		}
		
		public DatagrammBuilder WriteSByte (SByte value)
		{
			data [pointer] = (byte)value;
			pointer += 1;
			return this;
		}
		
		public DatagrammBuilder WriteShort (short value)
		{
			data [pointer] = (byte)((value >> 0) & 0xFF);
			data [(pointer + 1)] = (byte)((value >> 8) & 0xFF);
			pointer += 2;
			return this;
		}
		
		public DatagrammBuilder WriteInt32 (int value)
		{
			data [pointer] = (byte)((value >> 0) & 0xFF);
			data [(pointer + 1)] = (byte)((value >> 8) & 0xFF);
			data [(pointer + 2)] = (byte)((value >> 16) & 0xFF);
			data [(pointer + 3)] = (byte)((value >> 24) & 0xFF);
			pointer += 4;
			return this;
		}
		
		public DatagrammBuilder WriteUInt64 (UInt64 value)
		{
			data [pointer] = (byte)((value >> 0) & 0xFFUL);
			data [pointer + 1] = (byte)((value >> 8) & 0xFFUL);
			data [pointer + 2] = (byte)((value >> 16) & 0xFFUL);
			data [pointer + 3] = (byte)((value >> 24) & 0xFFUL);

			data [pointer + 4] = (byte)((value >> 32) & 0xFFUL);
			data [pointer + 5] = (byte)((value >> 40) & 0xFFUL);
			data [pointer + 6] = (byte)((value >> 48) & 0xFFUL);
			data [pointer + 7] = (byte)((value >> 56) & 0xFFUL);

			pointer += 8;
			return this;
		}
		
		
		public byte[] GetDatargamm (ulong driverId, uint secretCode)
		{
			
			// The driver id is written at offset 0 and the payload end restored, so pointer still
			// marks the datagram length.
			int length = pointer;
			pointer = 0;
			WriteUInt64 (driverId);
			pointer = length;
			
			
			uint code = 0;
			for (int i = 0; i < pointer; i++) {
				if (i == 8 || i == 9)
					continue;
				
				uint codeHi = code >> 30;
				// Rotates the code left by 2, XORs in a term built from the byte and its
				// complement, then XORs secretCode; byte 0x01 gives the term 0xFFFFFE01.
				code = ((code << 2) | codeHi) ^ (data [i] | (~(uint)data [i] << 8) | ((uint)data [i] << 16) | (~(uint)data [i] << 24));
				code ^= secretCode;
			}
			
			// Only the low 16 bits are kept, and the loop skips bytes 8 and 9 so the code never
			// covers itself.
			data [8] = (byte)((code >> 0) & 0xff);
			data [9] = (byte)((code >> 8) & 0xff);
			
			return data;
		}
		
		public int GetLength ()
		{
			return pointer;
		}

		public void Send (bool release = true)
		{
		}
	}
	//клиент датаграмм
	public class UDP_Client
	{

		public event Action<InDatagram> datagrammPreprocess;
		public bool Connect (string hostName, int port, uint secretKey)
		{
			return true;
		}
	}
}
