using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using ZalriLio.BackupReader.SqbReader;
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
    "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
    "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
    "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal class SqbException : Exception {
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal SqbException() {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal SqbException(String message) : base(message) {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal SqbException(String message, Exception cause) : base(message, cause) {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal SqbException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
internal sealed class WrongPasswordException : SqbException {
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal WrongPasswordException() {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal WrongPasswordException(String message) : base(message) {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal WrongPasswordException(String message, Exception cause) : base(message, cause) {
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal WrongPasswordException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
internal sealed class ResilientFileStream2 : Stream {
    private FileStream stream;
    private readonly String fileName;
    private Int64 position;
    private readonly Int32 retryCount;
    private readonly Int32 wait;
    public ResilientFileStream2(String path) {
        this.fileName = path;
        this.stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        this.retryCount = 5;
        this.wait = 5000;
    }
    public override Int64 Length {
        get {
            return this.stream.Length;
        }
    }
    public override Int64 Position {
        get {
            if (this.stream == null) {
                throw new ObjectDisposedException("ResilientFileStream:" + this.fileName);
            }
            return this.stream.Position;
        }
        set {
            if (this.stream == null) {
                throw new ObjectDisposedException("ResilientFileStream:" + this.fileName);
            }
            this.Seek(value, SeekOrigin.Begin);
        }
    }
    public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
        if (this.stream == null) {
            throw new ObjectDisposedException("ResilientFileStream:" + this.fileName);
        }
        Exception lastError = null;
        for (Int32 attempt = 0; attempt < this.retryCount; attempt++) {
            try {
                Int32 bytesRead = this.stream.Read(buffer, offset, count);
                this.position += bytesRead;
                return bytesRead;
            } catch (Exception error) {
                if (error is IOException || error is ObjectDisposedException) {
                    Thread.Sleep(this.wait);
                    this.stream.Dispose();
                    try {
                        this.stream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        this.stream.Seek(this.position, SeekOrigin.Begin);
                        if (error is IOException) {
                            lastError = error;
                        }
                    } catch (IOException reopenError) {
                        lastError = reopenError;
                    }
                }
            }
        }
        if (lastError != null) {
            throw lastError;
        }
        throw new IOException("Read failed - unknown error");
    }
    public override Int64 Seek(Int64 offset, SeekOrigin origin) {
        if (this.stream == null) {
            throw new ObjectDisposedException("ResilientFileStream:" + this.fileName);
        }
        Exception lastError = null;
        for (Int32 attempt = 0; attempt < this.retryCount; attempt++) {
            try {
                Int64 newPosition = (this.position = this.stream.Seek(offset, origin));
                return newPosition;
            } catch (Exception error) {
                if (error is IOException || error is ObjectDisposedException) {
                    Thread.Sleep(this.wait);
                    this.stream.Dispose();
                    try {
                        this.stream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        this.stream.Seek(this.position, SeekOrigin.Begin);
                        lastError = error;
                    } catch (IOException reopenError) {
                        lastError = reopenError;
                    }
                }
            }
        }
        throw lastError;
    }
    protected override void Dispose(Boolean disposing) {
        if (this.stream != null) {
            this.stream.Dispose();
            this.stream = null;
        }
        base.Dispose(disposing);
    }
    public override void Close() {
        if (this.stream != null && this.stream.CanRead) {
            this.stream.Close();
            this.stream.Dispose();
            this.stream = null;
        }
        base.Close();
    }
    public override Boolean CanRead {
        get {
            return this.stream != null;
        }
    }
    public override Boolean CanSeek {
        get {
            return this.stream != null;
        }
    }
    public override Boolean CanWrite {
        get {
            return false;
        }
    }
    public override void SetLength(Int64 value) {
        throw new NotImplementedException("Stream does not support writing.");
    }
    public override void Write(Byte[] buffer, Int32 offset, Int32 count) {
        throw new NotImplementedException("Stream does not support writing.");
    }
    public override void Flush() {
        throw new NotImplementedException("Stream does not support writing.");
    }
}
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
    "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
    "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
    "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal sealed class SqbDatabaseReader : IDisposable {
    private static readonly Byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
    private readonly BackupFileReader fileReader;
    private ExtentStream[] streams;
    internal static void VerifyCallingAssembly(Assembly assembly) {
        Byte[] callerKey = assembly.GetName().GetPublicKey();
        if (callerKey != null && callerKey.Length == publicKey.Length) {
            for (Int32 i = 0; i < callerKey.Length; i++) {
                if (callerKey[i] != publicKey[i]) {
                    throw new ApplicationException(SqbStrings.LicenseNotFromRgMessage);
                }
            }
            return;
        }
        throw new ApplicationException(SqbStrings.LicenseNotFromRgMessage);
    }
    public static Boolean HasValidPassword(String filename, String password) {
        VerifyCallingAssembly(Assembly.GetCallingAssembly());
        if (!File.Exists(filename)) {
            throw new FileNotFoundException(String.Format("File '{0}' not found", filename));
        }
        using (FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
            Byte[] header = new Byte[HeaderParser.MaxHeaderSize()];
            Int32 totalRead = 0;
            while (totalRead < header.Length) {
                Int32 bytesRead = inputStream.Read(header, totalRead, header.Length - totalRead);
                if (bytesRead == 0) {
                    return false;
                }
                totalRead += bytesRead;
            }
            return HeaderParser.OpenHeader(header, password) != null;
        }
    }
    public static Boolean IsSqbFile(String filename) {
        VerifyCallingAssembly(Assembly.GetCallingAssembly());
        if (!File.Exists(filename)) {
            throw new FileNotFoundException(String.Format("File '{0}' not found", filename));
        }
        using (FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
            if (inputStream.Length < HeaderParser.MaxHeaderSize()) {
                return false;
            }
            Byte[] header = new Byte[HeaderParser.MaxHeaderSize()];
            Int32 totalRead = 0;
            while (totalRead < header.Length) {
                Int32 bytesRead = inputStream.Read(header, totalRead, header.Length - totalRead);
                if (bytesRead == 0) {
                    return false;
                }
                totalRead += bytesRead;
            }
            String signature = Encoding.ASCII.GetString(header, 508, 4);
            return signature == "SSBE" || signature == "SSBF";
        }
    }
    public static HeaderBase ReadHeader(String filename, ICollection<String> passwords) {
        VerifyCallingAssembly(Assembly.GetCallingAssembly());
        String password = ResolvePassword(filename, passwords);
        using (FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
            Byte[] header = new Byte[1024];
            Int32 totalRead = 0;
            while (totalRead < header.Length) {
                totalRead += inputStream.Read(header, totalRead, header.Length - totalRead);
            }
            HeaderBase backupSetHeader = HeaderParser.OpenHeader(header, password);
            return backupSetHeader;
        }
    }
    internal static String ResolvePassword(String filename, ICollection<String> passwords) {
        if (passwords != null) {
            foreach (String candidate in passwords) {
                if (HasValidPassword(filename, candidate)) {
                    return candidate;
                }
            }
        }
        if (HasValidPassword(filename, String.Empty)) {
            return String.Empty;
        }
        throw new WrongPasswordException(SqbStrings.WrongPasswordMessage);
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]public SqbDatabaseReader(String filename, ICollection<String> passwords) : this(filename, ResolvePassword(filename, passwords)) {
        VerifyCallingAssembly(Assembly.GetCallingAssembly());
    }
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
        "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
        "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
        "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]public SqbDatabaseReader(String filename, String password) {
        VerifyCallingAssembly(Assembly.GetCallingAssembly());
        if (!File.Exists(filename)) {
            throw new FileNotFoundException("File not found");
        }
        this.fileReader = new BackupFileReader(filename, password);
        Int32 deviceCount = this.fileReader.GetSniffedInfo().VDIDeviceCount;
        if (deviceCount <= 0 || !this.fileReader.GetSniffedInfo().IsMultiThreadSingleFile) {
            deviceCount = 1;
        }
        this.streams = new ExtentStream[deviceCount];
        for (Int32 device = 0; device < this.streams.Length; device++) {
            this.streams[device] = new ExtentStream(this.fileReader, device);
        }
    }
    public ExtentStream[] DeviceStreams {
        get {
            return this.streams;
        }
    }
    public void Dispose() {
        this.fileReader.Dispose();
    }
}
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
    "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
    "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
    "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal sealed class ExtentStream : Stream, IDisposable {
    private readonly BackupFileReader encryptedFileStream;
    private readonly Int32 streamStripNumber;
    private Byte[] decryptedBytes;
    private BlockExtent extent;
    private Int64 position;
    private Int64 length;
    internal ExtentStream(BackupFileReader extentProvider, Int32 deviceNumber) {
        this.encryptedFileStream = extentProvider;
        this.streamStripNumber = deviceNumber;
        this.length = extentProvider.GetDeviceSize(deviceNumber);
        this.position = 0;
        this.decryptedBytes = this.encryptedFileStream.ReadExtent(0, deviceNumber, out this.extent);
    }
    public override Int64 Length {
        get {
            return this.length;
        }
    }
    public override Int64 Position {
        get {
            return this.position;
        }
        set {
            this.Seek(value, SeekOrigin.Begin);
        }
    }
    public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
        if (this.decryptedBytes == null) {
            return 0;
        }
        Int32 remaining = count;
        while (remaining > 0 && this.extent != null && this.decryptedBytes != null) {
            Int32 available = (Int32) (this.extent.ExposedStart + this.extent.ExposedLength - this.position);
            Int32 toCopy = Math.Min(available, remaining);
            Buffer.BlockCopy(this.decryptedBytes, (Int32) (this.position - this.extent.ExposedStart), buffer, offset, toCopy);
            offset += toCopy;
            remaining -= toCopy;
            this.Seek(toCopy, SeekOrigin.Current);
        }
        return count - remaining;
    }
    public override Int64 Seek(Int64 offset, SeekOrigin origin) {
        Int64 newPosition;
        switch (origin) {
        case SeekOrigin.Begin:
            newPosition = offset;
            break;
        case SeekOrigin.Current:
            newPosition = this.Position + offset;
            break;
        case SeekOrigin.End:
            throw new NotImplementedException("Seeking relative to end of stream not implemented");
        default:
            throw new ArgumentException("Invalid SeekOrigin");
        }
        if (newPosition < 0) {
            throw new ArgumentException("Cannot seek before beginning of stream");
        }
        if (this.extent == null || !this.extent.ContainsOffset(newPosition)) {
            this.decryptedBytes = this.encryptedFileStream.ReadExtent(newPosition, this.streamStripNumber, out this.extent);
        }
        this.position = newPosition;
        return this.position;
    }
    public override Boolean CanRead {
        get {
            return true;
        }
    }
    public override Boolean CanSeek {
        get {
            return true;
        }
    }
    public override Boolean CanWrite {
        get {
            return false;
        }
    }
    public override void SetLength(Int64 value) {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
    public override void Write(Byte[] buffer, Int32 offset, Int32 count) {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
    public override void Flush() {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
    protected override void Dispose(Boolean disposing) {
        base.Dispose(disposing);
    }
}
namespace ZalriLio.BackupReader.SqbReader {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode]
    internal class SqbStrings {
        private static ResourceManager resourceManager;
        private static CultureInfo culture;
        internal SqbStrings() {
        }
        internal static ResourceManager ResourceManager {
            get {
                if (Object.ReferenceEquals(resourceManager, null)) {
                    ResourceManager manager = new ResourceManager("ZalriLio.BackupReader.SqbReader.SqbStrings", typeof(SqbStrings).Assembly);
                    resourceManager = manager;
                }
                return resourceManager;
            }
        }
        internal static CultureInfo Culture {
            get {
                return culture;
            }
            set {
                culture = value;
            }
        }
        internal static String UnknownSqbVersionMessage {
            get {
                return ResourceManager.GetString("Error_UnknownSqbVersion", culture);
            }
        }
        internal static String WrongPasswordMessage {
            get {
                return ResourceManager.GetString("Error_WrongPassword", culture);
            }
        }
        internal static String LicenseNotFromRgMessage {
            get {
                return ResourceManager.GetString("License_NotFromRGCode", culture);
            }
        }
    }
}
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
    "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
    "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
    "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal sealed class TvdiHeader : HeaderBase {
    private readonly Byte[] staticCounter;
    private TvdiHeader(Byte[] decryptedBytes, Byte[] key, Byte[] staticCounter, EncryptionMode encryptionMode) : base(decryptedBytes, key, encryptionMode) {
        this.staticCounter = staticCounter;
    }
    public static TvdiHeader Open(Byte[] bytes, String password) {
        if (bytes.Length < HeaderSize) {
            throw new ArgumentException("TVDIHeader needs at least " + HeaderSize + " bytes, but only " + bytes.Length + " were supplied!", "bytes");
        }
        if (!IsValidSignature(bytes)) {
            throw new ArgumentException("Does not appear to be a valid TVDIHeader!", "bytes");
        }
        EncryptionMode[] modes = new EncryptionMode[]{EncryptionMode.None, EncryptionMode.Legacy};
        Byte[] buffer = new Byte[HeaderSize];
        foreach (EncryptionMode encryptionMode in modes) {
            Buffer.BlockCopy(bytes, 0, buffer, 0, HeaderSize);
            Byte[] key;
            Byte[] counter;
            if (encryptionMode == EncryptionMode.Legacy) {
                BackupCrypto.DeriveKeys(password, null, out key, out counter, encryptionMode);
                Byte[] iv = new Byte[16];
                BackupCrypto.DecryptSegment(buffer, 0, 506, key, iv);
            } else {
                key = null;
                counter = null;
            }
            if (IsDecrypted(buffer)) {
                return new TvdiHeader(buffer, key, counter, encryptionMode);
            }
        }
        return null;
    }
    internal static Boolean IsValidSignature(Byte[] bytes) {
        String signature = HeaderBase.ReadString(Encoding.ASCII, bytes, 507);
        return signature == "SSBE";
    }
    private static Boolean IsDecrypted(Byte[] bytes) {
        Byte version = bytes[5];
        String leading = HeaderBase.ReadString(Encoding.ASCII, bytes, 0);
        String trailing = HeaderBase.ReadString(Encoding.ASCII, bytes, 507);
        return version == 2 && leading == trailing;
    }
    public static Int32 HeaderSize {
        get {
            return 512;
        }
    }
    public override Int32 HeaderLength {
        get {
            return HeaderSize;
        }
    }
    public override String Server {
        get {
            return HeaderBase.ReadString(Encoding.ASCII, this.decryptedBytes, 33);
        }
    }
    public override String Database {
        get {
            return HeaderBase.ReadString(Encoding.ASCII, this.decryptedBytes, 131);
        }
    }
    public override Boolean IsMultiThreadSingleFile {
        get {
            return false;
        }
    }
    public override Byte VDIDeviceCount {
        get {
            return 1;
        }
    }
    public override Version ProductLevel {
        get {
            return new Version(3, 0);
        }
    }
    public override Version RequiredProductLevel {
        get {
            return new Version(3, 0);
        }
    }
    public override Boolean IsV6File {
        get {
            return false;
        }
    }
    public override Byte[] GetCounterForExtent(BlockExtent extent) {
        return this.staticCounter.Clone() as Byte[];
    }
}
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF8556" +
    "8F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B48" +
    "7E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC63" +
    "36A05A507411553DB5BDC00B0A3F8C3B0F154D8EB78EACEC71C18F88E4560E29C5A6703201F4D25")]internal sealed class TvdiHeader4 : HeaderBase {
    private static readonly Version FirstV6ProductLevel = new Version(6, 0);
    private readonly Byte[] staticCounter;
    private TvdiHeader4(Byte[] decryptedBytes, Byte[] key, Byte[] staticCounter, EncryptionMode encryptionMode) : base(decryptedBytes, key, encryptionMode) {
        this.staticCounter = staticCounter;
    }
    public static TvdiHeader4 Open(Byte[] bytes, String password) {
        if (bytes.Length < HeaderSize) {
            throw new ArgumentException("TVDIHeader4 needs at least " + HeaderSize + " bytes, but only " + bytes.Length + " were supplied!", "bytes");
        }
        if (!IsValidSignature(bytes)) {
            throw new ArgumentException("Does not appear to be a valid TVDIHeader4!", "bytes");
        }
        EncryptionMode[] modes = new EncryptionMode[]{EncryptionMode.None, EncryptionMode.Password, EncryptionMode.StrongPassword, EncryptionMode.SaltedPassword, EncryptionMode.SaltedStrongPassword};
        Byte[] buffer = new Byte[HeaderSize];
        foreach (EncryptionMode encryptionMode in modes) {
            Buffer.BlockCopy(bytes, 0, buffer, 0, HeaderSize);
            Byte[] key;
            Byte[] counter;
            if (encryptionMode == EncryptionMode.Password || encryptionMode == EncryptionMode.StrongPassword) {
                BackupCrypto.DeriveKeys(password, null, out key, out counter, encryptionMode);
                Byte[] iv = new Byte[16];
                BackupCrypto.DecryptSegment(buffer, 0, 506, key, iv);
                BackupCrypto.DecryptSegment(buffer, 518, 258, key, iv);
            } else if (encryptionMode == EncryptionMode.SaltedPassword || encryptionMode == EncryptionMode.SaltedStrongPassword) {
                Byte[] salt = GetSalt(bytes);
                BackupCrypto.DeriveKeys(password, salt, out key, out counter, encryptionMode);
                BackupCrypto.DecryptSegment(buffer, 0, 506, key, BackupCrypto.CreateSeedBlock());
                BackupCrypto.DecryptSegment(buffer, 518, 258, key, BackupCrypto.CreateDefaultSeedBlock());
            } else {
                key = null;
                counter = null;
            }
            if (IsDecrypted(buffer)) {
                return new TvdiHeader4(buffer, key, counter, encryptionMode);
            }
        }
        return null;
    }
    internal static Boolean IsValidSignature(Byte[] bytes) {
        String signature = HeaderBase.ReadString(Encoding.ASCII, bytes, 507);
        String extension = HeaderBase.ReadString(Encoding.ASCII, bytes, 512);
        String trailingExtension = HeaderBase.ReadString(Encoding.ASCII, bytes, 1019);
        return ((signature == "SSBE" || signature == "SSBF") && extension == "SQB4" && extension == trailingExtension);
    }
    private static Boolean IsDecrypted(Byte[] bytes) {
        Byte version = bytes[5];
        String leading = HeaderBase.ReadString(Encoding.ASCII, bytes, 0);
        String trailing = HeaderBase.ReadString(Encoding.ASCII, bytes, 507);
        return version == 4 && leading == trailing;
    }
    public static Int32 HeaderSize {
        get {
            return 1024;
        }
    }
    public override Int32 HeaderLength {
        get {
            return HeaderSize;
        }
    }
    private static Byte[] GetSalt(Byte[] sqbHeader) {
        Byte[] salt = new Byte[16];
        Buffer.BlockCopy(sqbHeader, 983, salt, 0, 16);
        return salt;
    }
    private static Version ToVersion(Int32 productLevel) {
        return new Version(productLevel / 10, productLevel % 10);
    }
    public override Byte[] GetCounterForExtent(BlockExtent extent) {
        return this.staticCounter != null ? this.staticCounter.Clone() as Byte[] : BackupCrypto.BuildIv(extent);
    }
    public override String Server {
        get {
            return HeaderBase.ReadString(Encoding.Unicode, this.decryptedBytes, 294, 164);
        }
    }
    public String FileExtension {
        get {
            return HeaderBase.ReadString(Encoding.ASCII, this.decryptedBytes, 512);
        }
    }
    public override Version ProductLevel {
        get {
            Byte productLevel = this.decryptedBytes[517];
            return productLevel == 0 ? new Version(4, 0) : ToVersion(productLevel);
        }
    }
    public override Version RequiredProductLevel {
        get {
            Byte productLevel = this.decryptedBytes[981];
            return productLevel == 0 ? new Version(4, 0) : ToVersion(productLevel);
        }
    }
    public override Boolean IsV6File {
        get {
            return this.RequiredProductLevel >= FirstV6ProductLevel;
        }
    }
    public override String Database {
        get {
            return HeaderBase.ReadString(Encoding.Unicode, this.decryptedBytes, 518, 258);
        }
    }
    public Int64 MirrorOffset {
        get {
            return BitConverter.ToInt64(this.decryptedBytes, 973);
        }
    }
    public Byte MirrorFlags {
        get {
            return this.decryptedBytes[982];
        }
    }
    public Byte[] Salt {
        get {
            return GetSalt(this.decryptedBytes);
        }
    }
    public Byte Unknown37 {
        get {
            return this.decryptedBytes[999];
        }
    }
    public Int64 DumpStartTime {
        get {
            return BitConverter.ToInt64(this.decryptedBytes, 1000);
        }
    }
    public Int64 DumpFinishTime {
        get {
            return BitConverter.ToInt64(this.decryptedBytes, 1008);
        }
    }
    public override Boolean IsMultiThreadSingleFile {
        get {
            return this.decryptedBytes[1016] != 0;
        }
    }
    public override Byte VDIDeviceCount {
        get {
            Byte deviceCount = this.decryptedBytes[1017];
            if (deviceCount <= 0) {
                return 1;
            }
            return deviceCount;
        }
    }
    public Byte IsMirrored {
        get {
            return this.decryptedBytes[1018];
        }
    }
    public String DecryptedFileExtension {
        get {
            return HeaderBase.ReadString(Encoding.ASCII, this.decryptedBytes, 1019);
        }
    }
}
internal abstract class ZlibNative {
    [DllImport("zlib1.dll", EntryPoint = "compress")]
    public static extern Int32 Compress(Byte[] destination, ref UIntPtr destinationLength, Byte[] source, UIntPtr sourceLength);
    [DllImport("zlib1.dll", EntryPoint = "compress2")]
    public static extern Int32 Compress2(Byte[] destination, ref UIntPtr destinationLength, Byte[] source, UIntPtr sourceLength, Int32 level);
    [DllImport("zlib1.dll", EntryPoint = "uncompress")]
    public static extern Int32 Uncompress(Byte[] destination, ref UIntPtr destinationLength, Byte[] source, UIntPtr sourceLength);
}
