/*
 * Parses an MTF backup stream into a list of backup sets and records where each set's data lies.
 * The MtfReader constructor checks the leading signature and, for file images, wraps the stream.
 * It then loops: it reads 256 bytes at the shared position cursor, casts them to a BlockHeader and
 * dispatches on BlockId to a handler that reads the same bytes as a specific block struct.
 * Handlers move position past their block, mostly by jumping to FirstEvent and then stepping over
 * 22-byte stream headers plus stream data, rounded up to four bytes. The explicit-layout structs
 * are cast straight from raw bytes, so their field offsets must match the on-disk layout.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZalriLio.BackupReader;

#region DBLK_TAPE
/// <summary>
/// Tape start-of-media block, cast from the reader's 256-byte header buffer; the common BlockHeader
/// sits at offset 0 and the tape-specific fields start at 52.
/// </summary>
[StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal struct DblkTapeHeader
{
	[FieldOffset( 0 ) ]
	internal BlockHeader BlockHeader;

	[FieldOffset( 52 ) ]
	internal uint BlockFlags;
	[FieldOffset( 56 ) ]
	internal uint BlockLength;
	[FieldOffset( 60 ) ]
	internal ushort MediaSequenceNumber;
	[FieldOffset( 62 ) ]
	internal ushort MediaFamilyCount;
	[FieldOffset( 64 ) ]
	internal ushort BlockCount;
	[FieldOffset( 66 ) ]
	internal ushort BlockIndex;
	[FieldOffset( 68 ) ]
	internal TapeAddress2 PrevAddress;
	[FieldOffset( 72 ) ]
	internal TapeAddress2 NextAddress;
	[FieldOffset( 76 ) ]
	internal TapeAddress2 ParentAddress;
	[FieldOffset( 80 ) ]
	internal TapeAddress2 ChildAddress;
	[FieldOffset( 84 ) ]
	internal ushort FlbSize;
	[FieldOffset( 86 ) ]
	internal ushort FlbCount;
	/// <summary>
	/// rawTimestamp shares offset 86 with FlbCount and Reserved, so all three view the same bytes;
	/// with timestampByte at 90 it covers five consecutive bytes.
	/// </summary>
	[FieldOffset(86)]
	uint rawTimestamp;
	[FieldOffset(90)]
	byte timestampByte;
	[FieldOffset(86)]
	internal byte Reserved;

	/// <summary>
	/// Rebuilds the five bytes at 86–90 in little-endian order, lowest byte of rawTimestamp first
	/// and timestampByte last, and decodes them with MtfDate.ReadMtfDate starting at index 0.
	/// </summary>
	internal DateTime ReadTimestamp()
	{
		return MtfDate.ReadMtfDate( new byte[]
			{
				(byte) this.rawTimestamp,
				(byte) (this.rawTimestamp >> 8), 
				(byte) (this.rawTimestamp >> 16),
				(byte) (this.rawTimestamp >> 0x18), 
				this.timestampByte, 

			}, 0x00 );
	}

	/// <summary>
	/// Calls are dropped unless DEBUG is defined, so the dump has no effect on release parsing.
	/// </summary>
	[ Conditional( "DEBUG" ) ]
	internal void DebugDump()
	{
		StringBuilder ps = new StringBuilder();
		ps.Append("DBLK TAPE[\n");
		ps.AppendFormat("  MediaSequNr  = {0}\n", this.MediaSequenceNumber);
		ps.AppendFormat("  FLB Size     = {0}\n", this.FlbSize);
		ps.Append("]\n");
		Tracer.Trace(ps.ToString());
	}

}
#endregion

#region DBLK_VOLB
/// <summary>
/// Cast from the header buffer only so SkipVolumeBlock can reach VolumeHeader.FirstEvent; every
/// field here is placed at offset 0 and views the same leading bytes.
/// </summary>
[StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal struct VolumeBlock
{
	[FieldOffset( 0 ) ]
	internal BlockHeader VolumeHeader;

	[FieldOffset(0)]
	internal uint VolumeNumber;
	[FieldOffset(0)]
	internal TapeAddress2 VolumeAddressA;
	[FieldOffset(0)]
	internal TapeAddress2 VolumeAddressB;
	[FieldOffset( 0 ) ]
	internal TapeAddress2 VolumeAddressC;

	[Conditional("DEBUG")]
	internal static void DebugDumpVolume()
	{
		StringBuilder ps = new StringBuilder();
		ps.Append("DBLK VOLB[\n");
		ps.Append("]\n");
		LogWriter.WriteEntry( ps.ToString() );
	}
}
#endregion

#region DBLK_LOGB
/// <summary>
/// Explicit-layout view of log block fields; only IoSize and FileNumber are read, by the debug
/// dump.
/// </summary>
[StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal struct LogHeader
{
	[FieldOffset( 0 ) ]
	internal uint LogFlags; 
	[FieldOffset( 4 ) ]
	internal uint IoSize;
	[FieldOffset( 12 ) ]
	internal ulong LogOffsetA;
	[FieldOffset( 20 ) ]
	internal ulong LogOffsetB;
	[FieldOffset( 22 ) ]
	internal uint FileNumber;
	[FieldOffset( 23 ) ]
	internal TapeAddress2 LogAddress;

	[Conditional("DEBUG")]
	internal void DebugDumpLogHeader()
	{
		StringBuilder ps = new StringBuilder();
		ps.Append("LogHeader --  [\n");
		ps.AppendFormat("  IO Size      = {0}\n", this.IoSize);
		ps.AppendFormat("  FileNumber   = {0}\n", this.FileNumber);
		ps.Append("]\n");
		Tracer.Trace(ps.ToString());
	}
}
#endregion

#region MtfReader
internal sealed partial class MtfReader
{
	/// <summary>
	/// Absolute offset in dataStream of the next thing to parse; the constructor loop reads block
	/// headers here and every handler advances it.
	/// </summary>
	private long position;
	/// <summary>
	/// Set most recently opened by an SSET block; later ESET and DIR blocks write names, config and
	/// extents into it, so they rely on an SSET having been parsed first.
	/// </summary>
	private BackupSet3 currentBackupSet;
	private readonly List<BackupSet3> backupSets;
	/// <summary>
	/// True only when the signature check found MSSQLBAK rather than TAPE; stays false when the
	/// check is disabled through the registry.
	/// </summary>
	private readonly bool isFileImage;
	/// <summary>
	/// Stream that all offsets refer to: the caller's stream for tape images, or a FileImageStream
	/// wrapper for file images that ReadTapeBlock later replaces.
	/// </summary>
	private Stream dataStream;
	private readonly Stream sourceStream;
	/// <summary>
	/// Copied from the tape block and handed to each later backup set whose descriptor follows it.
	/// </summary>
	private MediaFamily mediaInfo;
	/// <summary>
	/// Created on the first Fh16 block and reused for the rest of the parse.
	/// </summary>
	private FileStreamBlockReader fileStreamReader;

	/// <summary>
	/// Same signature test as the constructor, but it returns false instead of throwing. With
	/// DisableTapeHeaderCheck set to 1 the file is only opened and true is returned. Read errors
	/// are logged and yield false; an error opening the file is outside the try and propagates.
	/// </summary>
	public static bool IsMtfFile(string path)
	{
		using(FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			if(RegistrySettings2.ReadSetting("DisableTapeHeaderCheck", "0") != "1")
			{
				try
				{
					byte[] signature = new byte[4]; 
					fileStream.Seek(0L,SeekOrigin.Begin);
					fileStream.Read(signature, 0, 4);
					if(Encoding.ASCII.GetString(signature) != "TAPE")
					{
						// not a tape device but could be a file backup
						signature = new byte[8];
						fileStream.Seek(0L,SeekOrigin.Begin);
						fileStream.Read(signature, 0, 8);
						if(Encoding.ASCII.GetString(signature) != "MSSQLBAK") 
						{
						    Logger2.Instance.ErrorFormat("MTF file signature unexpected - was actually: {0}", Encoding.ASCII.GetString(signature));
							return false;
						}
					}
				}
				catch(Exception ex)
				{
					Logger2.Instance.Error(ex);
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Stays 512 until a tape block sets it to BlockCount * 512; SkipTapeBlock advances by this
	/// value.
	/// </summary>
	private int blockSize = 512;

	/// <summary>
	/// Parses the whole stream during construction, or stops after the first ESET block when
	/// onlyReadOneHeader is true. A signature mismatch or read error throws BackupReaderException.
	/// trackerTotal receives a rough count derived from the stream length.
	/// </summary>
	public unsafe MtfReader(Stream stream, IProgressTracker tracker, out ulong trackerTotal, bool onlyReadOneHeader)
	{
		if(RegistrySettings2.ReadSetting("DisableTapeHeaderCheck", "0") != "1")
		{
			try
			{
				byte[] signature = new byte[4]; 
				stream.Seek(0L,SeekOrigin.Begin);
				stream.Read(signature, 0, 4);
				if(Encoding.ASCII.GetString(signature) != "TAPE")
				{
					// not a tape device but could be a file backup
					signature = new byte[8];
					stream.Seek(0L,SeekOrigin.Begin);
					stream.Read(signature, 0, 8);
					if(Encoding.ASCII.GetString(signature) != "MSSQLBAK") 
					{
						Logger2.Instance.ErrorFormat("MTF file signature unexpected - was actually: {0}", Encoding.ASCII.GetString(signature));
						throw new BackupReaderException(Strings.ErrorGenericInitFatalError());
					}
					isFileImage = true;
				}
			}
			catch(Exception ex)
			{
				Logger2.Instance.Error(ex);
				throw new BackupReaderException(Strings.ErrorGenericInitFatalError());
			}
		}

		this.sourceStream = stream; // save the original one for use later

		if(isFileImage)
		{
			// For file images, parsing starts at 16 in both the cursor and the raw stream, and
			// reads go through FileImageStream with a Decompressor.
			position = sourceStream.Position = 16L;
			dataStream = new FileImageStream( sourceStream, new Decompressor( sourceStream ) );
		}
		else
		{
			dataStream = stream;
		}

		backupSets = new List<BackupSet3>();

		// One 256-byte read per block header; every block struct below is cast from the start of
		// this buffer.
		byte[] buf = new byte[256];
		
		// Example: a 7,680,000-byte stream gives 7,680,000 / 768 = 10,000.
		trackerTotal = (ulong)dataStream.Length / (ulong)(512+256);

		bool readOneBackup = false;
		// Ends when ReadFully cannot seek to position or fill all 256 bytes, or after an ESET
		// block when onlyReadOneHeader is set.
		while(!(onlyReadOneHeader && readOneBackup) && ReadFully(position, buf)) // read the header ID section
		{
			// update tracker
			if(tracker != null && dataStream.Length > 0)
			{
				// Position here is already past the 256-byte header read; for example, 250 of 1000
				// reports 25.
				tracker.SetStatus((int)(100 * dataStream.Position / dataStream.Length));
			}
			fixed(byte* pB = buf)
			{
				BlockHeader header = *(BlockHeader*)pB;
				switch((BlockHeader.BlockType)header.BlockId)
				{
					case BlockHeader.BlockType.Dblk_Tape :
						ReadTapeBlock(*(DblkTapeHeader*)pB);
						break;
					// Dblk_Vol blocks are skipped by a whole blockSize without reading their
					// contents.
					case BlockHeader.BlockType.Dblk_Vol:
						SkipTapeBlock();
						break;
					case BlockHeader.BlockType.Dblk_SSET:
						ReadDataSetDescriptor(*(DataSetDescriptor*)pB);
						break;
					case BlockHeader.BlockType.Dblk_LBLK:
						ReadDataSetHeader(*(DataSetHeader*)pB);
						break;
					case BlockHeader.BlockType.Dblk_Volb:
						SkipVolumeBlock(*(VolumeBlock*)pB);
						break;
					case BlockHeader.BlockType.Dblk_Eset:
						ReadCatalogInfo(*(CatalogInfoHeader*)pB);
						// An ESET closes a backup set, so with onlyReadOneHeader the loop stops
						// after the first complete set.
						readOneBackup = true;
						break;
					case BlockHeader.BlockType.Dblk_Esm:
						SkipSetMapBlock(*(SetMapBlock*)pB);
						break;
					case BlockHeader.BlockType.Dblk_DIR:
						ReadDataArea(*(DataAreaHeader*)pB, tracker);
						break;
					case BlockHeader.BlockType.Dblk_FilemarkStart:
						SkipBlock(header);
						break;
					case BlockHeader.BlockType.Dblk_Msch:
						ReadCatalogInfoCopy(*(CatalogInfoCopy*)pB);
						break;
					case BlockHeader.BlockType.Dblk_Fh16:
						ReadFileStreamBlock();
						break;
					// Unknown block types are skipped with the generic stream walk.
					default :
						SkipBlock(header);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Closes dataStream if Close was never called; Close nulls the field so it is not closed
	/// twice.
	/// </summary>
	~MtfReader()
	{
		if(dataStream != null)
		{
			dataStream.Close();
			dataStream = null;
		}
	}

	/// <summary>
	/// Jumps to FirstEvent, then steps over streams: each step adds 22 header bytes plus
	/// StreamLength and rounds up to four. Example: a header at 1000 with StreamLength 11 gives
	/// 1033, aligned to 1036. Stops after stepping over the SFS_END stream. If a read fails, it
	/// returns and leaves position on the unread header.
	/// </summary>
	private unsafe void SkipBlock(BlockHeader header) // skip a structure you are not interested in
	{
		position += (long)header.FirstEvent;
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}

		StreamHeader streamHeader;
		fixed(byte* bufferPtr = buffer)
		{
			streamHeader = *(StreamHeader*)bufferPtr;
		}
		while((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_END)
		{
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
			if(!ReadFully(position, buffer))
			{
				return;
			}
			fixed(byte* nextPtr = buffer)
			{
				streamHeader = *(StreamHeader*)nextPtr;
			}
		}
		position += (long)(22 + streamHeader.StreamLength);
		position = AlignToFourBytes(position);
	}

	private void ReadCatalogInfoCopy(CatalogInfoCopy catalogCopy) // the configuration was taken from the MQCI stream already
	{
		SkipBlock(catalogCopy.Header);
	}

	/// <summary>
	/// The reader reports how many bytes it consumed from position, and that count advances the
	/// cursor. A negative count aborts the whole parse with an exception.
	/// </summary>
	private void ReadFileStreamBlock()
	{
		if(fileStreamReader == null)
		{
			fileStreamReader = new FileStreamBlockReader(dataStream);
		}
		// Let the file stream reader read the data block and return the number of bytes it processed.
		long processed = fileStreamReader.ReadBlock(position);
		if(processed < 0)
		{
			throw new Exception("Filestream block cannot be read.");
		}
		position += processed;
	}

	internal FileStreamBlockReader FileStreamReader
	{
		get
		{
			return fileStreamReader;
		}
	}

	/// <summary>
	/// Sets blockSize from BlockCount; for example, 2 gives 1024, and 0 throws. While walking the
	/// streams, MediaFamily is copied from the bytes after each 22-byte header whose id is not
	/// SFS_VERIFY_NTFS, so the last such stream wins.
	/// </summary>
	private unsafe void ReadTapeBlock(DblkTapeHeader tapeHeader) // this is a tape start of media block
	{
		byte[] buffer = new byte[256];
		blockSize = tapeHeader.BlockCount * 512;
		if(blockSize <= 0)
		{
			throw new ArgumentOutOfRangeException("dblkTape", "This parameter must be positive.");
		}
		position += (long)tapeHeader.BlockHeader.FirstEvent;
		if(!ReadFully(position, buffer))
		{
			return;
		}
		
		StreamHeader streamHeader;
		fixed(byte* bufferPtr = buffer)
		{
			streamHeader = *(StreamHeader*)bufferPtr;
		}
		while((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_END)
		{
			if((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_VERIFY_NTFS)
			{
				fixed(byte* mediaPtr = buffer)
				{
					mediaInfo = *(MediaFamily*)(mediaPtr + 22);
				}
			}	

			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
			if(!ReadFully(position, buffer))
			{
				return;
			}
			fixed(byte* nextPtr = buffer)
			{
				streamHeader = *(StreamHeader*)nextPtr;
			}
		}
		if(isFileImage)
		{
			// File images restart at 1024 in both cursor and raw stream, through a new
			// FileImageStream built without a Decompressor. Tape images just step over SFS_END.
			position = sourceStream.Position = 1024L;
			dataStream = new FileImageStream( sourceStream );
		}
		else
		{
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
		}
	}

	private void SkipTapeBlock() // skip one tape block
	{
		position += (long)blockSize;
	}

	/// <summary>
	/// Opens a new backup set, records its block start and passes on mediaInfo only when its
	/// ImageSize is non-zero. The set's path is FirstLogHeader.Size bytes at FirstLogHeader.Offset
	/// from the block start, decoded as UTF-16. A size of 0 reads nothing and yields an empty path.
	/// </summary>
	private unsafe void ReadDataSetDescriptor(DataSetDescriptor descriptor) // this is a start of backup set block - usually one per backup set
	{
		currentBackupSet = new BackupSet3(this, descriptor.DataSetGuid);
		backupSets.Add(currentBackupSet);
		currentBackupSet.Position = position;
		if(mediaInfo.ImageSize != 0)
		{
			currentBackupSet.MediaInfo = mediaInfo;
		}
		byte[] nameBuffer = new byte[(int)descriptor.FirstLogHeader.Size];
		if(ReadFully(position+descriptor.FirstLogHeader.Offset, nameBuffer))
		{
			currentBackupSet.Path = Encoding.Unicode.GetString(nameBuffer);
		}
		position += (long)descriptor.Header.FirstEvent;
		byte[] buffer = new byte[256];
		StreamHeader streamHeader;
		if(!ReadFully(position, buffer))
		{
			return;
		}
		unsafe
		{
			fixed( byte* bufferPtr = buffer )
			{
				streamHeader = *(StreamHeader*)bufferPtr;
			}
		}
		// Only an SFS_END as the first stream is stepped over; any other stream is left at
		// position for the main loop.
		if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
		{
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
		}
	}

	/// <summary>
	/// Same stream walk as SkipBlock; no stream contents are kept.
	/// </summary>
	private unsafe void ReadDataSetHeader(DataSetHeader dataSetHeader)
	{
		position += (long)dataSetHeader.Header.FirstEvent;
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}
		StreamHeader streamHeader;
		fixed(byte* bufferPtr = buffer)
		{
			streamHeader = *(StreamHeader*)bufferPtr;
		}
		while((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_END)
		{
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
			if(!ReadFully(position, buffer))
			{
				return;
			}
			fixed(byte* nextPtr = buffer)
			{
				streamHeader = *(StreamHeader*)nextPtr;
			}
		}
		position += (long)(22 + streamHeader.StreamLength);
		position = AlignToFourBytes(position);
	}

	/// <summary>
	/// Advances by 22 plus FirstEvent and aligns, then steps over a following SFS_END stream if one
	/// is found there.
	/// </summary>
	private unsafe void SkipSetMapBlock(SetMapBlock setMap)
	{
		position += (long)(22 + setMap.Header.FirstEvent);
		position = AlignToFourBytes(position);
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}
		fixed(byte* bufferPtr = buffer)
		{
			StreamHeader streamHeader = *(StreamHeader*)bufferPtr;
			if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
			{
				position += (long)(22 + streamHeader.StreamLength);
				position = AlignToFourBytes(position);
			}
		}
	}

	/// <summary>
	/// Jumps to FirstEvent and steps over only a single SFS_END stream if it comes first.
	/// </summary>
	private unsafe void SkipVolumeBlock(VolumeBlock volume)
	{
		position += (long)volume.VolumeHeader.FirstEvent;
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}
		StreamHeader streamHeader;
		fixed(byte* bufferPtr = buffer)
		{
			streamHeader = *(StreamHeader*)bufferPtr;
		}
		if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
		{
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
		}
	}

	/// <summary>
	/// When a set is open, reads the server and database names through the string addresses at
	/// block offsets 56 and 60. It then expects the first stream to be MQCI and stores its contents
	/// as the set's SqlConfigInfo. Finally it steps over that stream and a following SFS_END.
	/// </summary>
	private unsafe void ReadCatalogInfo(CatalogInfoHeader catalogInfo)
	{
		if(currentBackupSet != null)
		{
			currentBackupSet.ServerName = ReadBlockString(position, 56);
			currentBackupSet.DatabaseName = ReadBlockString(position, 60);
		}
		position += (long)catalogInfo.Header.FirstEvent;
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}
		fixed(byte* bufferPtr = buffer)
		{
			StreamHeader streamHeader = *(StreamHeader*)bufferPtr;
			if((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_MQCI)
			{
				LogWriter.WriteEntry("MTF - Strange stream id where MQCI was expected!");
			}
			else
			{
				// Bounds check before allocating. Example: Length 10,000 and position 9,000 leave
				// 978 bytes, so a StreamLength of 1,000 throws.
				long remaining = dataStream.Length - position - 22;
				if(remaining < 0 || streamHeader.StreamLength > (ulong)remaining || streamHeader.StreamLength > (ulong)(int.MaxValue - 22))
				{
					Logger2.Instance.ErrorFormat("MTF - MQCI stream length {0} exceeds the available data at {1}", streamHeader.StreamLength, position);
					throw new BackupReaderException(Strings.ErrorGenericInitFatalError());
				}
				int configLength = (int)streamHeader.StreamLength + 22;
				dataStream.Seek(position, SeekOrigin.Begin);
				// The buffer is at least 22 + sizeof(SqlConfigInfo), so the cast below stays
				// inside the array even for a short stream; the missing bytes stay zero.
				byte[] configBuffer = new byte[Math.Max(configLength, 22 + sizeof(SqlConfigInfo))];
				dataStream.Read(configBuffer, 0, configLength);
				fixed(byte* configPtr = configBuffer)
				{
					SqlConfigInfo config = *(SqlConfigInfo*)(configPtr + 22);
					LogWriter.WriteEntry("---------------------- new MQCI");
					currentBackupSet.DataSource = config;
				}
			}
			// Steps over the stream even when its id was not MQCI.
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
		}
		if(ReadFully(position, buffer))
		{
			fixed(byte* nextPtr = buffer)
			{
				StreamHeader streamHeader = *(StreamHeader*)nextPtr;
				if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
				{
					position += (long)(22 + streamHeader.StreamLength);
					position = AlignToFourBytes(position);
				}
			}
		}
	}

	/// <summary>
	/// Skips the leading stream, expected to be APAD, then walks the SFS_FDB streams. Each FDB
	/// stream with a non-zero length adds a TapeExtent to the current set, and an APAD between FDB
	/// streams is skipped. The walk ends at the first other stream, and an SFS_END there is stepped
	/// over.
	/// </summary>
	private unsafe void ReadDataArea(DataAreaHeader dataArea, IProgressTracker tracker) // record the location of each data stream
	{
		position += (long)dataArea.Header.FirstEvent;
		byte[] buffer = new byte[256];
		if(!ReadFully(position, buffer))
		{
			return;
		}
		StreamHeader streamHeader;
		fixed(byte* bufferPtr = buffer)
		{
			streamHeader = *(StreamHeader*)bufferPtr;
			if((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_APAD)
			{
				LogWriter.WriteEntry("MTF - Strange stream id where APAD was expected!");
			}
			position += (long)(22 + streamHeader.StreamLength);
			position = AlignToFourBytes(position);
		}
		if(ReadFully(position, buffer))
		{
			fixed(byte* headerPtr = buffer)
			{
				streamHeader = *(StreamHeader*)headerPtr;
			}
			while((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_FDB)
			{
				if((ulong)streamHeader.StreamLength != 0)
				{
					TapeExtent location;
					location = default(TapeExtent);
					// Extent data begins after the 22-byte header and 2 more bytes. Example: a
					// header at 4096 with StreamLength 8194 gives Offset 4120 and Length 8192; the
					// next header is at 4096 + 22 + 8194 = 12312.
					location.Offset = position + 22 + 2;
					location.Length = (long)((ulong)streamHeader.StreamLength - 2UL);
					currentBackupSet.Extents.Add(location);
				}
				position += (long)(22 + streamHeader.StreamLength);
				position = AlignToFourBytes(position);
				// Moves the stream in steps so the tracker can report progress across large data
				// streams.
				SeekWithProgress(position, tracker);
				if(!ReadFully(position, buffer))
				{
					// Inside the data area, a short read is treated as a truncated backup rather
					// than a normal end.
					throw new EndOfStreamException();
				}
				fixed(byte* nextPtr = buffer)
				{
					streamHeader = *(StreamHeader*)nextPtr;
				}
				if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_APAD)
				{
					position += (long)(22 + streamHeader.StreamLength);
					position = AlignToFourBytes(position);
					ReadFully(position, buffer);
					
					fixed(byte* paddedPtr = buffer) 
					{
						streamHeader = *(StreamHeader*)paddedPtr;
					}
				}
			}
			if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
			{
				position += (long)(22 + streamHeader.StreamLength);
				position = AlignToFourBytes(position);
			}
		}
	}

	// a string of the block at blockStart, through the TAPE_ADDRESS (size, offset) at addressOffset;
	// byte 48 of the block header tells ANSI (1) from Unicode strings
	private string ReadBlockString(long blockStart, int addressOffset)
	{
		// The header buffer is at least 52 bytes so header[48] exists, and it is long enough for
		// the 4-byte address. Example: addressOffset 60 gives 64 bytes, with the size at 60 and
		// the offset at 62, relative to blockStart. A size of 0 returns an empty string without a
		// second read; a failed read returns null.
		byte[] header = new byte[Math.Max(52, addressOffset + 4)];
		if(!ReadFully(blockStart, header))
		{
			return null;
		}
		ushort size = BitConverter.ToUInt16(header, addressOffset);
		ushort offset = BitConverter.ToUInt16(header, addressOffset + 2);
		if(size == 0)
		{
			return "";
		}
		byte[] text = new byte[size];
		if(!ReadFully(blockStart + offset, text))
		{
			return null;
		}
		// Encoding.Default follows the system code page, so ANSI names decode according to the
		// machine.
		return header[48] == 1 ? Encoding.Default.GetString(text) : Encoding.Unicode.GetString(text);
	}

	/// <summary>
	/// Integer division rounds up to a multiple of four: 1033 becomes 1036, and 1032 stays.
	/// </summary>
	private static long AlignToFourBytes(long offset)
	{
		return ((offset + 3)/4)*4;
	}

	/// <summary>
	/// Returns the live list that the constructor filled, not a copy.
	/// </summary>
	public List<BackupSet3> BackupSets
	{
		get
		{
			return backupSets;
		}
	}

	public BackupSet3 CurrentItem
	{
		get
		{
			return currentBackupSet;
		}
	}

	/// <summary>
	/// Returns 0 for a null buffer or when the seek lands elsewhere; otherwise returns Read's
	/// count, which may be less than count. Seek and read happen under the same lock that ReadFully
	/// takes.
	/// </summary>
	public int ReadAt(long offset, byte[] buffer , int count)
	{
		if(buffer == null)
		{
			return 0;
		}
		lock(this)
		{
			if(dataStream.Seek(offset, SeekOrigin.Begin) != offset) 
			{
				return 0;
			}
			return dataStream.Read(buffer, 0, count);
		}
	}
	
	/// <summary>
	/// True only when the seek landed exactly on offset and a single Read filled the whole buffer.
	/// A null buffer gives false. A seek IOException becomes BackupReaderException, and exceptions
	/// from Read propagate.
	/// </summary>
	private bool ReadFully(long offset, byte[] buffer)
	{
		lock(this)
		{
			if(buffer == null)
			{
				return false;
			}
			long result;

			try
			{
				result = dataStream.Seek( offset, SeekOrigin.Begin );
			}
			catch(IOException ex)
			{
				Logger2.Instance.ErrorFormat( "IOException: tried to seek to {0}", offset );
				throw new BackupReaderException( Strings.ErrorGenericInitFatalError(), ex );
			}

			bool seekedCorrectly = ( result == offset );	
			result = dataStream.Read( buffer, 0x00, buffer.Length);
			return ( seekedCorrectly && result == buffer.Length );
		}
	}

	/// <summary>
	/// A backward target is sought directly. A forward target is approached in 20 MB steps that
	/// update the tracker. Example: from 0 to 50 MB, it seeks to 20 and then 40 MB, stops because
	/// 10 MB is left, and finally seeks to 50 MB.
	/// </summary>
	private void SeekWithProgress(long offset, IProgressTracker tracker)
	{
		try
		{
			if (offset < dataStream.Position)
			{
				dataStream.Seek(offset, SeekOrigin.Begin);
			}
			
			const int jump = 20 * 1024 * 1024; // 20 megabytes
			long location = dataStream.Position;
			while (offset - dataStream.Position > jump) // manual seeks in chunks so the tracker can update the percentage
			{
				location += jump;
				dataStream.Seek(location, SeekOrigin.Begin);
				if (tracker != null && dataStream.Length > 0)
				{
					tracker.SetStatus((int)(100 * dataStream.Position / dataStream.Length));
				}
			}
			
			dataStream.Seek(offset, SeekOrigin.Begin);
			if (tracker != null && dataStream.Length > 0)
			{
				tracker.SetStatus((int)(100 * dataStream.Position / dataStream.Length));
			}
		}
		catch(IOException ex)
		{
			Logger2.Instance.ErrorFormat("IOException: tried to seek to {0}", offset );
			throw new BackupReaderException( Strings.ErrorGenericInitFatalError(), ex );
		}
	}

	/// <summary>
	/// Explicit overlay with a 16-bit kind, a flag byte, and two 32-bit values at block offsets 48
	/// and 52.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=0)]
	internal struct RawBlockInfo
	{
		[FieldOffset(0)]
		internal short Kind;
		[FieldOffset(2)]
		internal byte Flag;
		[FieldOffset(48)]
		internal uint Value1;
		[FieldOffset(52)]
		internal uint Value2;
	}

	/// <summary>
	/// Reports 0 after Close.
	/// </summary>
	public long Length
	{
		get
		{
			if (dataStream == null)
			{
				return 0;
			}
			return dataStream.Length;
		}
	}

	public void Flush()
	{
	}

	/// <summary>
	/// Closes the current dataStream, which for file images is the latest wrapper, and nulls it so
	/// Length reports 0 and the finalizer skips it.
	/// </summary>
	public void Close()
	{
		if (dataStream != null)
		{
			dataStream.Close();
			dataStream = null;
		}
	}
}
#endregion

#region MQCI
/// <summary>
/// Cast from the bytes that follow the 22-byte MQCI stream header. The Lsn fields are 10 bytes
/// apart and the CompactLsn fields 5 bytes apart.
/// </summary>
[StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal struct SqlConfigInfo
{
	[FieldOffset( 0 ) ]
	public RawLsn FirstLsn;

	[FieldOffset( 8 ) ]
	public uint ServerVersion;
	[FieldOffset( 12 ) ]
	public uint DbFileCount;
	[FieldOffset( 16 ) ]
	public uint LogFileCount;
	[FieldOffset( 20 ) ]
	public uint NextId;
	[FieldOffset( 24 ) ]
	public uint ServerBuild;
	[FieldOffset( 28 ) ]
	public uint Reserved8;
	[FieldOffset( 32 ) ]
	public Lsn FirstLsnRecord;
	[FieldOffset( 42 ) ]
	public Lsn LastLsnRecord;
	[FieldOffset( 52 ) ]
	public Lsn CheckpointLsn;
	[FieldOffset( 62 ) ]
	public Lsn DiffBaseLsn;
   	[FieldOffset( 72 ) ]
	public CompactLsn FirstLsnExtra;
	[FieldOffset( 77 ) ]
	public CompactLsn LastLsnExtra;
	[FieldOffset( 82 ) ]
	public CompactLsn DiffBaseLsnExtra;
	[FieldOffset( 87 ) ]
	public byte BackupType;
	[FieldOffset( 88 ) ]
	public byte Flags;
	[FieldOffset( 89 ) ]
	public byte Reserved1;
	[FieldOffset( 90 ) ]
	public byte Reserved2;
	[FieldOffset( 91 ) ]
	public byte CompatLevel;
	[FieldOffset( 92 ) ]
	public ushort DatabaseId;
	[FieldOffset( 94 ) ]
	public ushort Reserved3;
	[FieldOffset( 96 ) ]
	public ulong Reserved4;
	[FieldOffset( 104 ) ]
	public TapeAddress2 FirstAddress;
	[FieldOffset( 108 ) ]
	public TapeAddress2 LastAddress;
	[FieldOffset( 112 ) ]
	public uint Checksum;
	[FieldOffset( 116 ) ]
	public uint Reserved5;
	[FieldOffset( 120 ) ]
	public uint Reserved6;
#pragma warning disable 169
	[FieldOffset( 124 ) ]
	public Guid BindingGuid;
	[FieldOffset( 140 ) ]
	public uint Reserved7;
	[FieldOffset(144)]
	public RecoveryForkInfo RecoveryForkA;
	[FieldOffset(172)]
	public RecoveryForkInfo RecoveryForkB;
	[FieldOffset(200)]
	public Guid DiffBaseGuid;
	[FieldOffset(216)]
	public PackedKey Extra;
#pragma warning restore

	[Conditional("DEBUG")]
	public void DebugDumpConfig()
	{
		StringBuilder gh = new StringBuilder();
		gh.Append("SqlConfigInfo [\n");
		gh.AppendFormat("  DBFileCount  = {0}\n", this.DbFileCount);
		gh.AppendFormat("  LogFileCount = {0}\n", this.LogFileCount);
		gh.AppendFormat("  NextID       = {0}\n", this.NextId);
		gh.AppendFormat("  ServerVer    = {0}\n", this.ServerBuild);
		gh.AppendFormat("  BackupType   = {0}\n", this.BackupType);
		gh.AppendFormat("  CompatLevel  = {0}\n", this.CompatLevel);
		gh.AppendFormat("  DatabaseID   = {0}\n", this.DatabaseId);
		gh.AppendFormat("  First LSN    = {0}\n", this.FirstLsnRecord);
		gh.AppendFormat("  Last LSN     = {0}\n", this.LastLsnRecord);
		gh.AppendFormat("  Chkpt LSN    = {0}\n", this.CheckpointLsn);
		gh.AppendFormat("  DiffBase LSN = {0}\n", this.DiffBaseLsn);
		gh.AppendFormat("  RecoveryFork[0] = {0} - {1}\n", this.RecoveryForkA.ForkLsn, this.RecoveryForkA.ForkGuid);
		gh.AppendFormat("  RecoveryFork[1] = {0} - {1}\n", this.RecoveryForkB.ForkLsn, this.RecoveryForkB.ForkGuid);
		gh.AppendFormat("  Binging GUID = {0}\n", this.BindingGuid);
		gh.AppendFormat("  DiffBaseGUID = {0}\n", this.DiffBaseGuid);
		gh.Append("]\n");
		Tracer.Trace(gh.ToString());
	}

	/// <summary>
	/// ForkLsn at 0 and ForkGuid at 12; RecoveryForkB starts 28 bytes after RecoveryForkA, at 144 +
	/// 28 = 172.
	/// </summary>
	[ StructLayout( LayoutKind.Explicit ) ]
	public struct RecoveryForkInfo
	{
		[ FieldOffset( 0 ) ]
		public Lsn ForkLsn;
		[ FieldOffset( 12 ) ]
		public Guid ForkGuid;
	}

}
#endregion

#region TapeAddress
/// <summary>
/// Pair of 16-bit size and offset values that locate data inside a block; in the overlays above,
/// such fields sit 4 bytes apart.
/// </summary>
internal struct TapeAddress2
{
	internal ushort Size;
	internal ushort Offset;

	private TapeAddress2(ushort size, ushort offset)
	{
		this.Size = size;
		this.Offset = offset;
	}

	/// <summary>
	/// Example: Size 16 and Offset 84 give "TapeAddress(16,84)".
	/// </summary>
	public override string ToString()
	{
	    return string.Format("{0}{1}{2}{3}", "TapeAddress(", this.Size, ",", this.Offset) + ")";
	}
}
#endregion
