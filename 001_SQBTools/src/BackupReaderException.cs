/*
 * Exception type for backup reading failures. Each constructor except the serialization one writes
 * a line to the shared logger as the exception is built, so the message is logged even if a caller
 * later catches the exception. The parameterless, message and message-with-cause constructors
 * carry a link demand for a strong-name public key. The serialization constructor has no such
 * demand and logs nothing.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZalriLio.BackupReader;

/// <summary>
/// Derives directly from Exception, so a handler that catches Exception also catches this type.
/// </summary>
internal class BackupReaderException : Exception
{
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    internal BackupReaderException()
    {
        // With no message to record, a fixed note is logged instead.
        Logger2.Instance.Log("BackupReaderException: no details");
    }

    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    internal BackupReaderException(string message)
        : base(message)
    {
        // The message is logged through a format string, so the text appears in the log exactly as
        // passed.
        Logger2.Instance.Log("BackupReaderException: {0}", message);
    }

    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    internal BackupReaderException(string message, Exception cause)
        : base(message, cause)
    {
        // Only the message is logged. The cause is kept as the inner exception but is not written
        // to the log.
        Logger2.Instance.Log("BackupReaderException: {0}", message);
    }

    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    internal BackupReaderException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    { }
}
