using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalriLio.BackupReader.SqbReader;
/// <summary>
/// Reads the backup streams a .sqb file wraps.
///
/// Layout of a .sqb file (all numbers little-endian):
///   header   HeaderLength bytes: TvdiHeader4 (1024 bytes) or the 3.x TvdiHeader (512 bytes); see
///            those classes for the fields. Its encrypted segments and the mode that opens them are
///            described in BackupCrypto.
///   body     extent records, one after the other up to the end of the file:
///              0  4 bytes  "SQBX"
///              4  Int32    device number (0 .. VDIDeviceCount-1; always 0 unless IsMultiThreadSingleFile)
///              8  Int64    exposed start: offset of the extent in that device's backup stream
///             16  Int32    exposed length: bytes of the backup stream the extent holds
///             20  Int32    stored length: bytes of data following this 28-byte record head
///             24  Int32    flags: bit 0 = data is zlib-compressed (compress2/uncompress format)
///             28  data     stored-length bytes: the exposed bytes, compressed if flagged, then,
///                          unless the mode is None, encrypted with the header's key, the counter
///                          starting at HeaderBase.GetCounterForExtent(extent)
///            A device's extents cover its stream from 0 without gaps; the device's size is the end
///            of its last extent. Extents of several devices may alternate.
/// </summary>
internal sealed class BackupFileReader : IDisposable {
    private const Int32 RecordHeadLength = 28;
    private const Int32 CompressedFlag = 1;
    private static readonly Byte[] RecordMarker = Encoding.ASCII.GetBytes("SQBX");
    private readonly FileStream stream;
    private readonly HeaderBase header;
    private readonly List<BlockExtent>[] extents;
    public BackupFileReader(String filename, String password) {
        this.stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        try {
            Byte[] headerBytes = new Byte[HeaderParser.MaxHeaderSize()];
            this.stream.Read(headerBytes, 0, headerBytes.Length);
            this.header = HeaderParser.OpenHeader(headerBytes, password);
            if (this.header == null) {
                throw new WrongPasswordException(SqbStrings.WrongPasswordMessage);
            }
            this.extents = new List<BlockExtent>[Math.Max((Int32) this.header.VDIDeviceCount, 1)];
            for (Int32 device = 0; device < this.extents.Length; device++) {
                this.extents[device] = new List<BlockExtent>();
            }
            this.ReadExtentRecords();
        } catch {
            this.stream.Dispose();
            throw;
        }
    }
    private void ReadExtentRecords() {
        Byte[] record = new Byte[RecordHeadLength];
        Int64 offset = this.header.HeaderLength;
        while (offset < this.stream.Length) {
            this.stream.Seek(offset, SeekOrigin.Begin);
            Int32 device = -1;
            Int32 exposedLength = -1;
            Int32 storedLength = -1;
            if (this.stream.Read(record, 0, RecordHeadLength) == RecordHeadLength && record[0] == RecordMarker[0] && record[1] == RecordMarker[1] && record[2] == RecordMarker[2] && record[3] == RecordMarker[3]) {
                device = BitConverter.ToInt32(record, 4);
                exposedLength = BitConverter.ToInt32(record, 16);
                storedLength = BitConverter.ToInt32(record, 20);
            }
            Int64 dataOffset = offset + RecordHeadLength;
            if (device < 0 || device >= this.extents.Length || exposedLength < 0 || storedLength < 0 || ((BitConverter.ToInt32(record, 24) & CompressedFlag) == 0 && storedLength != exposedLength) || dataOffset + storedLength > this.stream.Length) {
                throw new SqbException(String.Format("The .sqb file is damaged: bad extent record at offset {0}", offset));
            }
            this.extents[device].Add(new BlockExtent(device, BitConverter.ToInt64(record, 8), exposedLength, dataOffset, storedLength, (BitConverter.ToInt32(record, 24) & CompressedFlag) != 0));
            offset = dataOffset + storedLength;
        }
        foreach (List<BlockExtent> deviceExtents in this.extents) {
            deviceExtents.Sort(delegate(BlockExtent left, BlockExtent right) {
                return left.ExposedStart.CompareTo(right.ExposedStart);
            });
        }
    }
    public HeaderBase GetSniffedInfo() {
        return this.header;
    }
    public Int64 GetDeviceSize(Int32 device) {
        List<BlockExtent> deviceExtents = this.extents[device];
        if (deviceExtents.Count == 0) {
            return 0;
        }
        BlockExtent last = deviceExtents[deviceExtents.Count - 1];
        return last.ExposedStart + last.ExposedLength;
    }
    /// <summary>
    /// Returns the exposed bytes of the device's extent that holds position (extent gets it), or
    /// null (extent null) when position is past the device's end.
    /// </summary>
    public Byte[] ReadExtent(Int64 position, Int32 device, out BlockExtent extent) {
        extent = this.FindExtent(position, device);
        if (extent == null) {
            return null;
        }
        Byte[] stored = new Byte[extent.StoredLength];
        lock (this.stream) {
            this.stream.Seek(extent.DataOffset, SeekOrigin.Begin);
            Int32 totalRead = 0;
            while (totalRead < stored.Length) {
                Int32 bytesRead = this.stream.Read(stored, totalRead, stored.Length - totalRead);
                if (bytesRead == 0) {
                    throw new SqbException(String.Format("The .sqb file is damaged: extent at offset {0} is cut short", extent.DataOffset));
                }
                totalRead += bytesRead;
            }
        }
        if (this.header.EncryptionMode != EncryptionMode.None) {
            BackupCrypto.DecryptSegment(stored, 0, stored.Length, this.header.Key, this.header.GetCounterForExtent(extent));
        }
        if (!extent.IsCompressed) {
            return stored;
        }
        Byte[] exposed = new Byte[extent.ExposedLength];
        UIntPtr exposedLength = new UIntPtr((UInt32) exposed.Length);
        Int32 result = ZlibNative.Uncompress(exposed, ref exposedLength, stored, new UIntPtr((UInt32) stored.Length));
        if (result != 0 || exposedLength.ToUInt64() != (UInt64) exposed.Length) {
            throw new SqbException(String.Format("The .sqb file is damaged: extent at offset {0} does not decompress (zlib {1})", extent.DataOffset, result));
        }
        return exposed;
    }
    private BlockExtent FindExtent(Int64 position, Int32 device) {
        List<BlockExtent> deviceExtents = this.extents[device];
        Int32 low = 0;
        Int32 high = deviceExtents.Count - 1;
        while (low <= high) {
            Int32 middle = (low + high) / 2;
            BlockExtent candidate = deviceExtents[middle];
            if (candidate.ContainsOffset(position)) {
                return candidate;
            }
            if (position < candidate.ExposedStart) {
                high = middle - 1;
            } else {
                low = middle + 1;
            }
        }
        return null;
    }
    public void Dispose() {
        this.stream.Dispose();
    }
}
