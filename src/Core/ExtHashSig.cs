/*
 * Hash-and-signature extension body. It holds the signature and hash kinds, each stored as a
 * UInt32 of which only the low byte is kept. Then come an offset and a length, followed by one
 * byte block sized by both kinds.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtHashSig
    {
        internal CryptoSignType SigType;
        internal CryptoHashType HashType;
        internal UInt32 AuthOffset;
        internal UInt32 AuthLen;
        internal Byte[] HashData;

        internal static ExtHashSig FromStream(BinaryReader _reader)
        {
            var obj = new ExtHashSig();
            obj.SigType = (CryptoSignType)(Byte)_reader.ReadUInt32();
            obj.HashType = (CryptoHashType)(Byte)_reader.ReadUInt32();
            obj.AuthOffset = _reader.ReadUInt32();
            obj.AuthLen = _reader.ReadUInt32();
            // The block length is SignSize plus HashSize. RSA2048 (3) with SHA256 (3) gives 256 +
            // 32 = 288 bytes, read as one array that is not split into its two parts.
            obj.HashData = _reader.ReadBytes((Int32)SignExtension.SignSize[(Int32)obj.SigType] + SignExtension.HashSize[(Int32)obj.HashType]);
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write((UInt32)SigType);
            writer.Write((UInt32)HashType);
            writer.Write(AuthOffset);
            writer.Write(AuthLen);
            // HashData must hold the signature and hash lengths from the tables or the write throws.
            writer.Write(HashData, 0, (Int32)SignExtension.SignSize[(Int32)SigType] + SignExtension.HashSize[(Int32)HashType]);
        }
    }
}
