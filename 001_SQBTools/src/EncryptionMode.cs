/// <summary>
/// How the header and the extents of a .sqb file are encrypted (see BackupCrypto.DeriveKeys).
/// </summary>
internal enum EncryptionMode {
    None,
    Legacy,
    Password,
    StrongPassword,
    SaltedPassword,
    SaltedStrongPassword
}
