using System;
/// <summary>
/// One extent record of a .sqb body (layout: see BackupFileReader): the bytes
/// [ExposedStart, ExposedStart + ExposedLength) of one device's backup stream, stored at
/// DataOffset in the file as StoredLength bytes (zlib-compressed when IsCompressed, then encrypted).
/// </summary>
internal sealed class BlockExtent {
    private readonly Int32 device;
    private readonly Int64 exposedStart;
    private readonly Int32 exposedLength;
    private readonly Int64 dataOffset;
    private readonly Int32 storedLength;
    private readonly Boolean isCompressed;
    internal BlockExtent(Int32 device, Int64 exposedStart, Int32 exposedLength, Int64 dataOffset, Int32 storedLength, Boolean isCompressed) {
        this.device = device;
        this.exposedStart = exposedStart;
        this.exposedLength = exposedLength;
        this.dataOffset = dataOffset;
        this.storedLength = storedLength;
        this.isCompressed = isCompressed;
    }
    public Int32 Device {
        get {
            return this.device;
        }
    }
    public Int64 ExposedStart {
        get {
            return this.exposedStart;
        }
    }
    public Int32 ExposedLength {
        get {
            return this.exposedLength;
        }
    }
    public Int64 DataOffset {
        get {
            return this.dataOffset;
        }
    }
    public Int32 StoredLength {
        get {
            return this.storedLength;
        }
    }
    public Boolean IsCompressed {
        get {
            return this.isCompressed;
        }
    }
    public Boolean ContainsOffset(Int64 offset) {
        return offset >= this.exposedStart && offset < this.exposedStart + this.exposedLength;
    }
}
