/*
 * Holds the crypto extension body: three bytes for the hash, signature and encryption kinds, then
 * one reserved byte. FromStream and ToStream use the same order, so a parsed record writes back
 * byte for byte.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtCrypto
    {
        /// <summary>
        /// Type of file hashes
        /// </summary>
        internal CryptoHashType HashType;
        /// <summary>
        /// Type of file signature
        /// </summary>
        internal CryptoSignType SigType;
        /// <summary>
        /// Type of file encryption
        /// </summary>
        internal CryptoEncType EncType;
        /// <summary>
        /// Undefined
        /// </summary>
        internal Byte Reserved1;

        internal static ExtCrypto FromStream(BinaryReader _reader)
        {
            var obj = new ExtCrypto();
            // Each byte is cast straight to its enum with no range check, so a value that names no
            // member is kept as it is.
            obj.HashType = (CryptoHashType)_reader.ReadByte();
            obj.SigType = (CryptoSignType)_reader.ReadByte();
            obj.EncType = (CryptoEncType)_reader.ReadByte();
            obj.Reserved1 = _reader.ReadByte();

            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write((byte)HashType);
            writer.Write((byte)SigType);
            writer.Write((byte)EncType);
            writer.Write(Reserved1);
        }
    }
}
