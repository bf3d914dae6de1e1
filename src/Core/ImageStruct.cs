namespace FbFile.Core
{
    #region Enums

    /// <summary>
    /// V1_V2 is the bit union of V1 and V2, so it equals 3, while V4 is 5 and not a single flag
    /// bit.
    /// </summary>
    internal enum ImageHeaderVers : uint
    {
        V1 = 1,
        V2 = 2,
        V1_V2 = V1 | V2,
        V3 = 4,
        V4 = 5,
    }

    /// <summary>
    /// Values are the 32-bit type word after the extension magic. Members after Unknown count up
    /// from 1 in order, so inserting one shifts every later value.
    /// </summary>
    internal enum ExtHeaderType : uint
    {
        Unknown = 0,

        /// <summary>
        /// Initial header extension
        /// </summary>
        Crypto,
        /// <summary>
        /// Fragment count info
        /// </summary>
        Frag_Cfg,
        /// <summary>
        /// Info for verifying image authentication
        /// </summary>
        Hash_Only,
        /// <summary>
        /// Info for verifying image authentication
        /// </summary>
        Hash_Sig,
        /// <summary>
        /// Masked ROM info
        /// </summary>
        Sparse,
        /// <summary>
        /// Info for verifying image authentication - 64bit extended
        /// </summary>
        Hash_Only_64,

        /// <summary>
        /// flag indicated end of extension marks
        /// </summary>
        End_Mark = 0xffffffff
    }

    /// <summary>
    /// Values index SignExtension.HashSize, so their order must match that table.
    /// </summary>
    internal enum CryptoHashType : byte
    {
        Unknown = 0,

        MD5,
        SHA1,
        SHA256,
        SHA512,
    }

    /// <summary>
    /// Values index SignExtension.SignSize, so RSA2048 (3) maps to 256 bytes.
    /// </summary>
    internal enum CryptoSignType : byte
    {
        Unknown = 0,

        RSA512 = 1,
        RSA1024 = 2,
        RSA2048 = 3,
    }

    internal enum CryptoChunkSize : uint
    {
        Chunk_Size_1M = 1024 * 1024 * 1,
        Chunk_Size_2M = 1024 * 1024 * 2,
        Chunk_Size_4M = 1024 * 1024 * 4,
        Chunk_Size_8M = 1024 * 1024 * 8,
        Chunk_Size_16M = 1024 * 1024 * 16,
        Chunk_Size_32M = 1024 * 1024 * 32,
        /// <summary>
        /// Unknown has the same value as Chunk_Size_1M, so a read value cannot tell the two apart.
        /// </summary>
        Chunk_Size_Unknown = 1024 * 1024,
        Chunk_Size_Zero = 0
    }

    internal enum CryptoEncType : byte
    {
        Unknown = 0,

        RC4,
        AES128,
        AES192,
        AES256
    }

    #endregion
}
