/*
 * Decodes one block of a Huffman-coded stream with back-references from a seekable input into a
 * byte array. The constructor reads and checks an 8-byte header, then rewinds to it. Decompress
 * decodes only type 129 blocks. DecompressBlock reads a 256-byte table of 4-bit code lengths for
 * 512 symbols, and BuildLookupTable turns it into a 10-bit direct table plus a tree for longer
 * codes. DecodeAll then alternates DecodeSymbol with WriteLiteral or CopyMatch, and all of these
 * share one DecoderState whose bit buffer, counters and stream position each step leaves for the
 * next.
 */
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
				// For type 128, Type & 1 is 0, so the size is the 16-bit field plus 4.
				this.CompressedSize = (ushort)(-(this.Type & 1) + 4 + BitConverter.ToUInt16(header, 2));
				this.UncompressedSize = 0u;
				break;
			case 129:
				// Byte 1 counts 512-byte units: a value of 3 gives 1536 bytes.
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
				return (this.Type == 129 && this.CompressedSize >= 261) || this.Type == 128;
			}
		}
	}

	internal class DecoderState
	{
		internal Stream InputStream;

		/// <summary>
		/// Stream position of the header's first byte; every seek is relative to it.
		/// </summary>
		internal long InputStart;

		/// <summary>
		/// Bytes consumed after the 8-byte header; reads stop once it reaches
		/// Header.CompressedSize.
		/// </summary>
		internal int InputPosition;

		internal Stream OutputStream;

		/// <summary>
		/// The next unread code bit sits at bit 31, and bits are consumed by left shifts.
		/// </summary>
		internal uint BitBuffer;

		/// <summary>
		/// Indices 0-1023 are indexed by the top 10 bits of BitBuffer; indices 1024-2047 hold tree
		/// nodes for codes longer than 10 bits.
		/// </summary>
		internal ushort[] LookupTable;

		/// <summary>
		/// Holds a table entry while decoding, then the decoded symbol minus 256: negative means
		/// literal, 0..255 means match.
		/// </summary>
		internal short Symbol;

		/// <summary>
		/// Valid bits in BitBuffer minus 16; a negative value triggers RefillBits.
		/// </summary>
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
		byte[] headerBytes = new byte[Decompressor.Header.HeaderSize];
		if (inputStream.Read(headerBytes, 0, Decompressor.Header.HeaderSize) != Decompressor.Header.HeaderSize)
		{
			throw new InvalidDataException("Header cannot be read from input stream");
		}
		this.header = new Decompressor.Header(headerBytes);
		if (!this.header.IsValid)
		{
			throw new ArgumentException("The buffer doesn't appear to be compressed");
		}
		this.savedOffset = -1L;
		// Rewinds to the header so DecompressBlock can seek from InputStart.
		this.state.InputStream.Seek(this.state.InputStart, SeekOrigin.Begin);
	}

	private void InitializeBitReader()
	{
		// The 256-byte code-length table already lies after the header, so counting starts there;
		// the two ReadUInt16 calls below add 4 more.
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
		byte[] buffer = new byte[2];
		// Past CompressedSize zero bits are supplied; with one byte left only that byte is read.
		if (this.state.InputPosition + 1 > (int)this.header.CompressedSize)
		{
			return 0;
		}
		if (this.state.InputPosition + 2 > (int)this.header.CompressedSize)
		{
			this.state.InputPosition++;
			return (ushort)this.state.InputStream.ReadByte();
		}
		this.state.InputStream.Read(buffer, 0, 2);
		this.state.InputPosition += 2;
		return (ushort)BitConverter.ToInt16(buffer, 0);
	}

	private byte ReadByte()
	{
		byte[] buffer = new byte[1];
		if (this.state.InputPosition + 1 > (int)this.header.CompressedSize)
		{
			return 0;
		}
		this.state.InputStream.Read(buffer, 0, 1);
		this.state.InputPosition++;
		return buffer[0];
	}

	private void BuildLookupTable()
	{
		uint[] counts = new uint[16];
		uint[] rawCounts = new uint[16];
		byte[] codeLengths = new byte[256];
		if (this.state.InputStream.Read(codeLengths, 0, 256) != 256)
		{
			throw new InvalidDataException("LookupTable cannot be read from input stream");
		}
		// Tallies symbols per code length over both nibbles of all 256 bytes, 512 symbols in all;
		// rawCounts keeps these tallies before they become running sums.
		for (int i = 255; i >= 0; i--)
		{
			counts[(int)(codeLengths[i] & 15)] += 1u;
			counts[codeLengths[i] >> 4] += 1u;
		}
		Buffer.BlockCopy(counts, 0, rawCounts, 0, 64);
		uint total = 0u;
		// counts[j] becomes the number of used symbols with length 1..j; total ends as all used
		// symbols, length 0 excluded.
		for (int j = 1; j < 16; j++)
		{
			total = (counts[j] += total);
		}
		this.state.LookupTable = new ushort[2048];
		ushort shiftedSymbol = 8192;
		// Each used symbol goes to --counts[length], so entries 0..total-1 end up sorted by
		// length, then by symbol, ascending.
		for (int k = 255; k >= 0; k--)
		{
			shiftedSymbol -= 16;
			byte b;
			if ((b = (byte)(codeLengths[k] >> 4)) != 0)
			{
				// Entry is (symbol << 4) | length. shiftedSymbol starts at 8192 and drops by 16 per nibble,
				// so the high nibble of byte k is symbol 2k+1 and the low nibble is symbol 2k.
				// Length 0 means the symbol is unused.
				this.state.LookupTable[--counts[(int)b]] = (ushort)((uint)shiftedSymbol | (uint)b);
			}
			shiftedSymbol -= 16;
			if ((b = (byte)(codeLengths[k] & 15)) != 0)
			{
				this.state.LookupTable[--counts[(int)b]] = (ushort)((uint)shiftedSymbol | (uint)b);
			}
		}
		uint sortedIndex = total;
		int directIndex = 1024;
		int treeIndex = 2048;
		int childIndex = 2048;
		// Longest codes first: each pair of entries placed at the level below becomes one internal
		// node (child index | 0x8000) one level up, then this level's leaves are taken from the
		// end of the sorted list. Nodes fill downward from 2048.
		for (uint length = 15u; length > 10u; length -= 1u)
		{
			int levelStart = treeIndex;
			while (childIndex > levelStart)
			{
				childIndex -= 2;
				int node = childIndex;
				if (treeIndex == 0)
				{
					throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
				}
				treeIndex--;
				node |= 32768;
				this.state.LookupTable[treeIndex] = (ushort)node;
			}
			int remaining = (int)rawCounts[length];
			remaining--;
			while (remaining >= 0)
			{
				if (sortedIndex == 0u || treeIndex == 0)
				{
					throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
				}
				sortedIndex--;
				int entry = (int)this.state.LookupTable[sortedIndex];
				treeIndex--;
				remaining--;
				this.state.LookupTable[treeIndex] = (ushort)entry;
			}
		}
		// Pairs left after length 11 become pointers stored downward from index 1024, reached
		// through the 10-bit direct index.
		while (childIndex > treeIndex)
		{
			childIndex -= 2;
			int node = childIndex;
			if (directIndex == 0)
			{
				throw new InvalidDataException("LookupTable in input stream has invalid code lengths");
			}
			directIndex--;
			node |= 32768;
			this.state.LookupTable[directIndex] = (ushort)node;
		}
		// Remaining sorted entries fill the direct area: a length-n code covers 1024 >> n slots,
		// e.g. a 7-bit code fills 8. Lengths above 10 give 0 slots and are skipped, since the tree
		// already holds them.
		while (total > 0u)
		{
			ushort entry = this.state.LookupTable[--total];
			int end = directIndex - (1024 >> (int)(entry & 15));
			while (directIndex != end && directIndex > 0)
			{
				this.state.LookupTable[--directIndex] = entry;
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
			return (long)this.header.CompressedSize + (long)((this.header.Type == 129) ? Decompressor.Header.HeaderSize : 0);
		}
	}

	private void DecodeSymbol()
	{
		// An entry with bit 15 set reads as a negative short and marks an internal node. Leaf
		// entries carry the full code length in their low nibble.
		this.state.Symbol = (short)this.state.LookupTable[(int)(this.state.BitBuffer >> 22)];
		this.state.ShiftCount = (sbyte)(15 & this.state.Symbol);
		if (this.state.Symbol < 0)
		{
			this.state.BitBuffer <<= 10;
			while (this.state.Symbol < 0)
			{
				if ((this.state.BitBuffer & 2147483648u) > 0u)
				{
					// A 1 bit picks the second child; adding 32768 clears the 0x8000 flag to give
					// the child's table index.
					this.state.Symbol += 1;
				}
				this.state.BitBuffer <<= 1;
				this.state.Symbol = (short)this.state.LookupTable[this.state.Symbol + 32768];
				this.state.ShiftCount = (sbyte)(15 & this.state.Symbol);
			}
		}
		else
		{
			this.state.BitBuffer <<= (int)this.state.ShiftCount;
		}
		// E.g. leaf (65 << 4) | 7 becomes 65, then -191, which is a literal.
		this.state.Symbol >>= 4;
		this.state.BitCount -= this.state.ShiftCount;
		this.state.Symbol -= 256;
	}

	private void RefillBits()
	{
		uint word = (uint)this.ReadUInt16();
		// With BitCount -3, 13 valid bits remain at the top, so the new word is shifted left 3 to
		// sit just below them, and BitCount becomes 13.
		this.state.ShiftCount = (sbyte)(-(sbyte)this.state.BitCount);
		word <<= (int)this.state.ShiftCount;
		this.state.BitCount += 16;
		this.state.BitBuffer += word;
	}

	private static uint RotateRight(uint code, int b)
	{
		while (b-- > 0)
		{
			bool carry = false;
			if ((code & 1u) > 0u)
			{
				carry = true;
			}
			code >>= 1;
			if (carry)
			{
				code |= 2147483648u;
			}
		}
		return code;
	}

	private void CopyMatch()
	{
		// The high nibble of a match symbol is the number n of extra offset bits; the low nibble
		// is the length code.
		this.state.ShiftCount = (sbyte)((this.state.Symbol & 255) >> 4);
		uint offset = this.state.BitBuffer;
		// Or-ing 1 and rotating right puts an implicit leading 1 above the next bits; shifting by
		// 31 - n (the XOR with 31) keeps n+1 bits. With n = 3 and bits 101, the offset is 0b1101 =
		// 13.
		offset |= 1u;
		this.state.BitBuffer <<= (int)this.state.ShiftCount;
		this.state.BitCount -= this.state.ShiftCount;
		offset = Decompressor.RotateRight(offset, 1);
		this.state.ShiftCount ^= 31;
		this.state.Symbol &= 15;
		offset >>= (int)this.state.ShiftCount;
		uint length;
		int distance;
		if (this.state.Symbol == 15)
		{
			// Length code 15 reads an extra byte straight from the input stream, between
			// bit-buffer words: byte 10 gives 10 + 15 + 3 = 28, and byte 255 makes the next 16-bit
			// word the length before 3 is added.
			length = (uint)this.ReadByte();
			if (length == 255u)
			{
				length = (uint)this.ReadUInt16();
			}
			else
			{
				length += 15u;
			}
			distance = -(int)offset;
			length += 3u;
		}
		else
		{
			length = (uint)(this.state.Symbol + 3);
			distance = -(int)offset;
		}
		// Copying byte by byte lets a match overlap its own output, e.g. offset 1 length 5 repeats
		// the last byte five times; copying stops at UncompressedSize.
		ulong count = (ulong)length;
		ulong copied = 0uL;
		while (copied < count && this.state.OutputStream.Position < (long)((ulong)this.header.UncompressedSize))
		{
			this.state.OutputStream.WriteByte(this.ReadBackByte(distance));
			copied += 1uL;
		}
		if (this.state.BitCount < 0)
		{
			this.RefillBits();
		}
	}

	private byte ReadBackByte(int c)
	{
		// Seeks back by -c, reads one byte, and returns to the write position so the next
		// WriteByte appends.
		long position = this.state.OutputStream.Position;
		if (position + (long)c < 0L)
		{
			throw new InvalidDataException("Match offset points before the start of the output");
		}
		this.state.OutputStream.Seek((long)c, SeekOrigin.Current);
		byte[] buffer = new byte[1];
		this.state.OutputStream.Read(buffer, 0, 1);
		this.state.OutputStream.Seek(position, SeekOrigin.Begin);
		return buffer[0];
	}

	private void WriteLiteral()
	{
		if (this.state.OutputStream.Position < (long)((ulong)this.header.UncompressedSize))
		{
			// Symbol holds symbol minus 256, so & 255 restores the byte: -191 gives 65.
			this.state.OutputStream.WriteByte((byte)(this.state.Symbol & 255));
		}
	}

	internal byte[] Decompress()
	{
		// Only type 129 is decoded; any other type returns null.
		switch (this.header.Type)
		{
		case 128:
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
		// checked throws OverflowException if the length exceeds int. The MemoryStream is fixed to
		// this array, and the writers stop at UncompressedSize.
		byte[] output = new byte[checked((int)this.UncompressedLength)];
		this.state.OutputStream = new MemoryStream(output);
		this.DecodeAll();
		this.state.OutputStream = null;
		this.state.LookupTable = null;
		return output;
	}

	private void DecodeAll()
	{
		// Repositions to the byte after those already consumed by the bit reader.
		this.state.InputStream.Seek(this.state.InputStart + (long)this.state.InputPosition + (long)Decompressor.Header.HeaderSize, SeekOrigin.Begin);
		while (this.state.InputPosition < (int)this.header.CompressedSize)
		{
			this.DecodeSymbol();
			// The refill comes before CopyMatch so that at least 16 bits are available for its
			// offset bits.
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
		// After the input is used up, one more symbol is decoded from bits still in BitBuffer and
		// written through WriteLiteral.
		this.DecodeSymbol();
		this.WriteLiteral();
	}
}
