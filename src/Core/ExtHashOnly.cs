/*
 * Hash-only extension body: a sub-type, an offset and a length, each stored as a UInt32, followed
 * by a digest whose byte count comes from SignExtension.HashSize.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtHashOnly
    {
        internal CryptoHashType SubType;
        internal UInt32 HashOffset;
        internal UInt32 HashLen;
        internal Byte[] HashData;

        internal static ExtHashOnly FromStream(BinaryReader _reader)
        {
            var obj = new ExtHashOnly();
            // Only the low byte of the UInt32 sub-type is kept. SHA256 (3) then reads 32 digest
            // bytes, and a value above 4 has no table entry, so the lookup throws.
            obj.SubType = (CryptoHashType)((Byte)_reader.ReadUInt32());
            obj.HashOffset = _reader.ReadUInt32();
            obj.HashLen = _reader.ReadUInt32();
            obj.HashData = _reader.ReadBytes(SignExtension.HashSize[(Int32)obj.SubType]);
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write((UInt32)SubType);
            writer.Write(HashOffset);
            writer.Write(HashLen);
            writer.Write(HashData, 0, SignExtension.HashSize[(Int32)SubType]);
        }
    }
}
