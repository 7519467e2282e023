#region



using System;
using System.IO;



#endregion

internal sealed class Decompressor
{
	internal struct Header
	{
		internal byte Type;

		internal uint UncompressedSize;

		internal ushort CompressedSize;

		internal uint Checksum;

		internal static readonly int HeaderSize = 8;

		internal Header(byte[] header)
		{
			this.Type = header[0];
			this.UncompressedSize = 0u;
			this.CompressedSize = 0;
			switch (this.Type)
			{
			case 128:
				// Type 128 has bit 0 clear, so this is the stored value plus 4.
				this.CompressedSize = (ushort)(-(this.Type & 1) + 4 + BitConverter.ToUInt16(header, 2));
				this.UncompressedSize = 0u;
				break;
			case 129:
				// The uncompressed size is stored in 512-byte units, so header[1] = 4 gives 2048
				// bytes.
				this.UncompressedSize = (uint)header[1] << 9;
				this.CompressedSize = (ushort)BitConverter.ToInt16(header, 2);
				break;
			}
			this.Checksum = (uint)BitConverter.ToInt32(header, 4);
		}

		internal bool IsValid
		{
			get
			{
				// A compressed block must at least hold the 256-byte code-length table.
				return (this.Type == 129 && this.CompressedSize >= 261) || this.Type == 128;
			}
		}
	}

	internal class DecoderState
	{
		internal Stream InputStream;

		internal long InputStart;

		internal int InputPosition;

		internal Stream OutputStream;

		internal uint BitBuffer;

		internal ushort[] LookupTable;

		internal short Symbol;

		internal sbyte BitCount;

		internal sbyte ShiftCount;
	}

	private readonly Decompressor.Header header;

	private readonly Decompressor.DecoderState state;

	private long savedOffset;

	internal long SavedOffset
	{
		get
		{
			return this.savedOffset;
		}
		set
		{
			this.savedOffset = value;
		}
	}

	internal Decompressor(Stream inputStream)
	{
		if (inputStream == null)
		{
			throw new ArgumentNullException("inputStream");
		}
		if (!inputStream.CanRead || !inputStream.CanSeek)
		{
			throw new ArgumentException("Input stream cannot read nor seek");
		}
		this.state = new Decompressor.DecoderState();
		this.state.InputStream = inputStream;
		this.state.InputStart = inputStream.Position;
		this.state.InputPosition = 0;
		byte[] array = new byte[Decompressor.Header.HeaderSize];
		if (inputStream.Read(array, 0, Decompressor.Header.HeaderSize) != Decompressor.Header.HeaderSize)
		{
			throw new InvalidDataException("Header cannot be read from input stream");
		}
		this.header = new Decompressor.Header(array);
		if (!this.header.IsValid)
		{
			throw new ArgumentException("The buffer doesn't appear to be compressed");
		}
		this.savedOffset = -1L;
		// Rewinds so that later decoding can seek relative to InputStart.
		this.state.InputStream.Seek(this.state.InputStart, SeekOrigin.Begin);
	}

	private void InitializeBitReader()
	{
		// Counts the 256 table bytes already consumed. The 32 preloaded bits leave 16 in reserve.
		this.state.InputPosition = 256;
		this.state.OutputStream = null;
		this.state.InputStream.Seek(this.state.InputStart + 256L + (long)Decompressor.Header.HeaderSize, SeekOrigin.Begin);
		this.state.BitBuffer = (uint)this.ReadUInt16() << 16;
		this.state.BitBuffer |= (uint)this.ReadUInt16();
		this.state.BitCount = 16;
		this.state.ShiftCount = 0;
	}

	private ushort ReadUInt16()
	{
		byte[] array = new byte[2];
		// Reads past CompressedSize return zero bits, which pads the final code. An odd final byte
		// is returned alone.
		if (this.state.InputPosition + 1 > (int)this.header.CompressedSize)
		{
			return 0;
		}
		if (this.state.InputPosition + 2 > (int)this.header.CompressedSize)
		{
			this.state.InputPosition++;
			return (ushort)this.state.InputStream.ReadByte();
		}
		this.state.InputStream.Read(array, 0, 2);
		this.state.InputPosition += 2;
		return (ushort)BitConverter.ToInt16(array, 0);
	}

	private byte ReadByte()
	{
		byte[] array = new byte[1];
		if (this.state.InputPosition + 1 > (int)this.header.CompressedSize)
		{
			return 0;
		}
		this.state.InputStream.Read(array, 0, 1);
		this.state.InputPosition++;
		return array[0];
	}

	private void BuildLookupTable()
	{
		uint[] array = new uint[16];
		uint[] array2 = new uint[16];
		byte[] array3 = new byte[256];
		if (this.state.InputStream.Read(array3, 0, 256) != 256)
		{
			throw new InvalidDataException("LookupTable cannot be read from input stream");
		}
		for (int i = 255; i >= 0; i--)
		{
			array[(int)(array3[i] & 15)] += 1u;
			array[array3[i] >> 4] += 1u;
		}
		// Keeps the raw per-length counts (16 uints = 64 bytes) before they become running totals.
		Buffer.BlockCopy(array, 0, array2, 0, 64);
		uint num = 0u;
		for (int j = 1; j < 16; j++)
		{
			num = (array[j] += num);
		}
		this.state.LookupTable = new ushort[2048];
		ushort num2 = 8192;
		for (int k = 255; k >= 0; k--)
		{
			num2 -= 16;
			byte b;
			if ((b = (byte)(array3[k] >> 4)) != 0)
			{
				// Entry is (symbol << 4) | length. num2 starts at 8192 and drops by 16 per nibble,
				// so the high nibble of byte k is symbol 2k+1 and the low nibble is symbol 2k.
				// Length 0 means the symbol is unused.
				this.state.LookupTable[--array[(int)b]] = (ushort)((uint)num2 | (uint)b);
			}
			num2 -= 16;
			if ((b = (byte)(array3[k] & 15)) != 0)
			{
				this.state.LookupTable[--array[(int)b]] = (ushort)((uint)num2 | (uint)b);
			}
		}
		uint num3 = num;
		int num4 = 1024;
		int num5 = 2048;
		int num6 = 2048;
		for (uint num7 = 15u; num7 > 10u; num7 -= 1u)
		{
			int num8 = num5;
			while (num6 > num8)
			{
				num6 -= 2;
				int num9 = num6;
				if (num5 == 0)
				{
					throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
				}
				num5--;
				num9 |= 32768;
				this.state.LookupTable[num5] = (ushort)num9;
			}
			int num10 = (int)array2[num7];
			num10--;
			while (num10 >= 0)
			{
				if (num3 == 0u || num5 == 0)
				{
					throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
				}
				num3--;
				int num11 = (int)this.state.LookupTable[num3];
				num5--;
				num10--;
				this.state.LookupTable[num5] = (ushort)num11;
			}
		}
		while (num6 > num5)
		{
			num6 -= 2;
			int num12 = num6;
			if (num4 == 0)
			{
				throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
			}
			num4--;
			num12 |= 32768;
			this.state.LookupTable[num4] = (ushort)num12;
		}
		while (num > 0u)
		{
			ushort num13 = this.state.LookupTable[--num];
			// Each entry fills 1024 >> length direct slots; a 3-bit code fills 128 slots, so any
			// 10-bit prefix starting with that code resolves in one lookup.
			int num14 = num4 - (1024 >> (int)(num13 & 15));
			while (num4 != num14 && num4 > 0)
			{
				this.state.LookupTable[--num4] = num13;
			}
		}
	}

	internal long UncompressedLength
	{
		get
		{
			return (long)((ulong)this.header.UncompressedSize);
		}
	}

	internal long CompressedLength
	{
		get
		{
			// Only type 129 counts the 8-byte header as part of the block length.
			return (long)this.header.CompressedSize + (long)((this.header.Type == 129) ? Decompressor.Header.HeaderSize : 0);
		}
	}

	private void DecodeSymbol()
	{
		// The top 10 bits index the 1024-entry direct table. A negative entry has bit 15 set and
		// is a tree node for codes longer than 10 bits.
		this.state.Symbol = (short)this.state.LookupTable[(int)(this.state.BitBuffer >> 22)];
		this.state.ShiftCount = (sbyte)(15 & this.state.Symbol);
		if (this.state.Symbol < 0)
		{
			this.state.BitBuffer <<= 10;
			while (this.state.Symbol < 0)
			{
				if ((this.state.BitBuffer & 2147483648u) > 0u)
				{
					this.state.Symbol += 1;
				}
				this.state.BitBuffer <<= 1;
				// Adding 32768 to the negative node value gives its index. The next bit picks the
				// pair member, so +1 takes the second child.
				this.state.Symbol = (short)this.state.LookupTable[this.state.Symbol + 32768];
				this.state.ShiftCount = (sbyte)(15 & this.state.Symbol);
			}
		}
		else
		{
			this.state.BitBuffer <<= (int)this.state.ShiftCount;
		}
		// The symbol range 0..511 becomes -256..255. Literals end up negative and matches end up
		// 0..255.
		this.state.Symbol >>= 4;
		this.state.BitCount -= this.state.ShiftCount;
		this.state.Symbol -= 256;
	}

	private void RefillBits()
	{
		uint num = (uint)this.ReadUInt16();
		// A negative BitCount is the number of bits already consumed past the buffered word. The
		// new word is shifted left by that amount so it sits directly under the remaining bits.
		this.state.ShiftCount = (sbyte)(-(sbyte)this.state.BitCount);
		num <<= (int)this.state.ShiftCount;
		this.state.BitCount += 16;
		this.state.BitBuffer += num;
	}

	private static uint RotateRight(uint code, int b)
	{
		while (b-- > 0)
		{
			bool flag = false;
			if ((code & 1u) > 0u)
			{
				flag = true;
			}
			code >>= 1;
			if (flag)
			{
				code |= 2147483648u;
			}
		}
		return code;
	}

	private void CopyMatch()
	{
		// The high nibble of a match symbol is the number of offset bits. The low nibble is the
		// length code.
		this.state.ShiftCount = (sbyte)((this.state.Symbol & 255) >> 4);
		uint num = this.state.BitBuffer;
		num |= 1u;
		this.state.BitBuffer <<= (int)this.state.ShiftCount;
		this.state.BitCount -= this.state.ShiftCount;
		// Setting bit 0 and rotating it to bit 31 adds a leading 1 above the offset bits. With 3
		// bits 101, the offset is 1101 = 13 bytes back.
		num = Decompressor.RotateRight(num, 1);
		// For counts 0..15, XOR with 31 equals 31 minus the count, which moves the extracted bits
		// down to the low end.
		this.state.ShiftCount ^= 31;
		this.state.Symbol &= 15;
		num >>= (int)this.state.ShiftCount;
		uint num2;
		int num3;
		// Length code 15 means an extra byte follows. A byte of 10 gives 10 + 15 + 3 = 28. A byte
		// of 255 means a 16-bit length follows instead.
		if (this.state.Symbol == 15)
		{
			num2 = (uint)this.ReadByte();
			if (num2 == 255u)
			{
				num2 = (uint)this.ReadUInt16();
			}
			else
			{
				num2 += 15u;
			}
			num3 = -(int)num;
			num2 += 3u;
		}
		else
		{
			num2 = (uint)(this.state.Symbol + 3);
			num3 = -(int)num;
		}
		ulong num4 = (ulong)num2;
		ulong num5 = 0uL;
		// Matches are copied one byte at a time, so an offset smaller than the length repeats
		// bytes written earlier in the same match. Output stops at UncompressedSize because the
		// fixed array cannot grow.
		while (num5 < num4 && this.state.OutputStream.Position < (long)((ulong)this.header.UncompressedSize))
		{
			this.state.OutputStream.WriteByte(this.ReadBackByte(num3));
			num5 += 1uL;
		}
		if (this.state.BitCount < 0)
		{
			this.RefillBits();
		}
	}

	private byte ReadBackByte(int c)
	{
		long position = this.state.OutputStream.Position;
		if (position + (long)c < 0L)
		{
			throw new InvalidDataException("Match offset points before the start of the output");
		}
		this.state.OutputStream.Seek((long)c, SeekOrigin.Current);
		byte[] array = new byte[1];
		this.state.OutputStream.Read(array, 0, 1);
		this.state.OutputStream.Seek(position, SeekOrigin.Begin);
		return array[0];
	}

	private void WriteLiteral()
	{
		if (this.state.OutputStream.Position < (long)((ulong)this.header.UncompressedSize))
		{
			this.state.OutputStream.WriteByte((byte)(this.state.Symbol & 255));
		}
	}

	internal byte[] Decompress()
	{
		switch (this.header.Type)
		{
		case 128:
			// Type 128 has no payload to expand here.
			return null;
		default:
			if (this.header.Type != 129)
			{
				return null;
			}
			return this.DecompressBlock();
		}
	}

	private byte[] DecompressBlock()
	{
		this.state.InputStream.Seek(this.state.InputStart + (long)Decompressor.Header.HeaderSize, SeekOrigin.Begin);
		this.BuildLookupTable();
		this.InitializeBitReader();
		byte[] array = new byte[checked((int)this.UncompressedLength)];
		this.state.OutputStream = new MemoryStream(array);
		this.DecodeAll();
		this.state.OutputStream = null;
		this.state.LookupTable = null;
		return array;
	}

	private void DecodeAll()
	{
		this.state.InputStream.Seek(this.state.InputStart + (long)this.state.InputPosition + (long)Decompressor.Header.HeaderSize, SeekOrigin.Begin);
		while (this.state.InputPosition < (int)this.header.CompressedSize)
		{
			this.DecodeSymbol();
			if (this.state.BitCount < 0)
			{
				this.RefillBits();
			}
			if (this.state.Symbol >= 0)
			{
				this.CopyMatch();
			}
			else
			{
				this.WriteLiteral();
			}
		}
		// After the input is consumed, bits still held in the buffer encode one final literal.
		this.DecodeSymbol();
		this.WriteLiteral();
	}
}
