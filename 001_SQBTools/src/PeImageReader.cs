using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

internal class PeImageReader
{
    // section header of a portable executable
    private class SectionHeader
    {
        public uint VirtualSize;
        public uint VirtualAddress;
        public uint RawSize;
        public uint RawPointer;
    }

    // The below stream is connected to the currently open file.
    private readonly System.IO.BinaryReader m_Reader;

    // Array of pe section headers which are used when converting virtual to file addresses
    private SectionHeader[] m_Sections;

    // assembly information
    private Version m_RuntimeVersion;

    // get the .NET framework Version of the file given in the constructor
    public Version RuntimeVersion
    {
        get { return m_RuntimeVersion; }
    }

    // get what type of image the file in the constructor is
    public PeImageKind Kind
    {
        get { return m_Kind; }
    }

    // were the PE headers read successfully
    public bool HasClrHeader
    {
        get
        {
            if (m_Kind == PeImageKind.PortableExecutable || m_Kind == PeImageKind.ClrV4 || m_Kind == PeImageKind.ClrV2)
            {
                return true;
            }
            return false;
        }
    }

    // are we a .NET Assembly
    public bool IsDotNet
    {
        get
        {
            if (m_Kind == PeImageKind.ClrV4 || m_Kind == PeImageKind.ClrV2)
            {
                return true;
            }
            return false;
        }
    }

    // are we a pre-V4 .NET Assembly
    public bool IsLegacyDotNet
    {
        get
        {
            if (m_Kind == PeImageKind.ClrV2)
            {
                return true;
            }
            return false;
        }
    }

    // status code after processing
    private PeImageKind m_Kind = PeImageKind.Invalid;

    // Try to read through the given assembly file
    public PeImageReader(string filePath)
    {
        // Never throws; a failure ends as Unreadable when the file will not open, or Invalid when
        // its headers cannot be parsed.
        try
        {
            m_Reader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read));
        }
        catch
        {
            m_Kind = PeImageKind.Unreadable;
            return;
        }

        try
        {
            ReadHeaders();
        }
        catch
        {
            m_Kind = PeImageKind.Invalid;
            return;
        }
        finally
        {
            // The file is closed and the section table dropped whether or not parsing succeeded,
            // so ToFileOffset cannot be used after construction.
            CloseReader();
        }
    }

    // converts the given virtual address to the corresponding file offset
    internal long ToFileOffset(uint virtualAddress)
    {
        long offset = 0;
        // Maps an RVA through the section whose raw range holds it; for example RVA 0x2008 in a
        // section at VA 0x2000 with raw pointer 0x200 gives offset 0x208.
        for (int index = 0; index <= m_Sections.GetUpperBound(0); index++)
        {
            if (m_Sections[index].VirtualAddress <= virtualAddress && m_Sections[index].VirtualAddress + m_Sections[index].RawSize > virtualAddress)
            {
                offset = m_Sections[index].RawPointer + (virtualAddress - m_Sections[index].VirtualAddress);
                break;
            }
        }
        // An offset of 0 means no section matched, which is treated as an error.
        if (offset == 0)
        {
            throw new ApplicationException("Invalid Virtual Address");
        }
        return offset;
    }

    private void CloseReader()
    {
        if (m_Reader != null)
        {
            m_Reader.Close();
        }

        m_Sections = null;
    }

    // process the stream to find the version, etc.
    private void ReadHeaders()
    {
        // read the MS2 magic word
        ushort magic = m_Reader.ReadUInt16();
        if (magic != 0x5a4d)
        {
            throw new ApplicationException("No MS2 Header");
        }

        // skip to the PE header pointer
        m_Reader.ReadBytes(58);
        uint peHeaderOffset = m_Reader.ReadUInt32();
        // use the PE header pointer to skip to the header magic number
        m_Reader.ReadBytes((int)peHeaderOffset - 64);
        uint peSignature = m_Reader.ReadUInt32();
        if (peSignature != 0x4550)
        {
            throw new ApplicationException("No PE Header");
        }

        // read the number of sections
        m_Reader.ReadBytes(2);
        int sectionCount = m_Reader.ReadInt16();
        // skip the date time stamp and symbol table info
        m_Reader.ReadUInt16();
        m_Reader.ReadBytes(14);
        ushort optionalMagic = m_Reader.ReadUInt16();
        // Only the PE32 optional header is accepted, so PE32+ (64-bit) images end as Invalid.
        if (optionalMagic != 0x10b)
        {
            throw new ApplicationException("No Optional PE Header");
        }

        // skip the optional header fields
        m_Reader.ReadBytes(90);
        int directoryCount = m_Reader.ReadInt32();
        if (directoryCount != 16)
        {
            m_Kind = PeImageKind.PortableExecutable;
            return;
        }

        // Skips 14 data directories of 8 bytes each to reach the CLI header entry, the fifteenth.
        m_Reader.ReadBytes(112);
        uint cliHeaderAddress = m_Reader.ReadUInt32();
        if (cliHeaderAddress == 0)
        {
            m_Kind = PeImageKind.PortableExecutable;
            return;
        }
        // ignore end of optional headers
        m_Reader.ReadBytes(12);

        // read the section headers
        m_Sections = new SectionHeader[sectionCount];
        for (int index = 0; index <= m_Sections.GetUpperBound(0); index++)
        {
            SectionHeader section = new SectionHeader();
            m_Reader.ReadBytes(8);
            section.VirtualSize = m_Reader.ReadUInt32();
            section.VirtualAddress = m_Reader.ReadUInt32();
            section.RawSize = m_Reader.ReadUInt32();
            section.RawPointer = m_Reader.ReadUInt32();
            m_Reader.ReadBytes(16);
            m_Sections[index] = section;
        }

        // read the CLI header
        m_Reader.BaseStream.Position = ToFileOffset(cliHeaderAddress);
        // Skips the CLI header's size and runtime version fields to reach the metadata RVA.
        m_Reader.ReadBytes(8);
        uint metadataAddress = m_Reader.ReadUInt32();

        // read the address of the metadata header
        m_Reader.BaseStream.Position = ToFileOffset(metadataAddress);
        uint metadataSignature = m_Reader.ReadUInt32();
        if (metadataSignature != 0x424A5342)
        {
            throw new ApplicationException("No Metadata Header");
        }
        // skip version fields
        m_Reader.ReadBytes(8);
        uint versionLength = m_Reader.ReadUInt32();
        string versionText = string.Empty;
        // The version string has a fixed length and may include trailing NUL padding.
        for (int i = 0; i < versionLength; i++)
        {
            versionText += (char)m_Reader.ReadByte();
        }
        // Drops the leading character and appends ".0", so a version text of the form vX.Y.Z gets
        // an extra fourth part.
        m_RuntimeVersion = new Version(versionText.Substring(1) + ".0");

        // Runtime major 3 and later is grouped with CLR 4; anything lower counts as CLR 2.
        if (m_RuntimeVersion.Major >= 3)
        {
            m_Kind = PeImageKind.ClrV4;
            return;
        }
        m_Kind = PeImageKind.ClrV2;
    }
}
