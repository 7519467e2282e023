/*
 * Unpacks a date and time stored as 40 bits in five bytes: 14 bits of year, then 4 of month, 5 of
 * day, 5 of hour, 6 of minute and 6 of second, high bits first.
 */
using System;
/// <summary>
/// Summary description for MTFTypeConverter.
/// </summary>
internal class MtfDate
{
    private MtfDate()
    {
    }

    /// <summary>
    /// Return Date decoded from the 5 byte buffer
    /// </summary>
    internal static DateTime ReadMtfDate(byte[] buffer, int offset)
    {
        if (buffer.Length - offset < 5)
        {
            throw new ArgumentException("Argument exception for MTF date time constracts.", "offset");
        }

        // x2a-x2b
        ushort year = (ushort)buffer[offset];
        // The first byte supplies the year's high 8 bits and the second byte's top 6 bits its low
        // bits, so bytes 0x1F, 0x50 give 31*64 + 20 = 2004.
        year = (ushort)(year << 6);
        year = (ushort)(year + (buffer[offset + 1] >> 2));

        // x2b-x2c
        ushort month = (ushort)(buffer[offset + 2] & 0xC0);
        month = (ushort)(month >> 6);
        month = (ushort)(month + ((buffer[offset + 1] & 3) << 2));

        // x2c-x2d
        ushort day = (ushort)((buffer[offset + 2] & 0x3E) >> 1);

        // x2d-x2e
        ushort hour = (ushort)((buffer[offset + 3] & 0xF0) >> 4);
        hour = (ushort)(hour + ((buffer[offset + 2] & 1) << 4));

        // x2e-x2f
        ushort minute = (ushort)(buffer[offset + 4] >> 6);
        minute = (ushort)(minute + ((buffer[offset + 3] & 0xF) << 2));

        // rest
        ushort second = (ushort)(buffer[offset + 4] & 0x3F);

        // DateTime throws ArgumentOutOfRangeException when a field is out of range, such as month
        // 0 or hour 24.
        return new DateTime(year, month, day, hour, minute, second);
    }
}
