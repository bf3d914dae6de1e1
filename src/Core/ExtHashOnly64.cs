/*
 * 64-bit form of the hash-only body: a UInt32 sub-type, a UInt32 Padding, a UInt64 offset and a
 * UInt64 length, then a digest sized by SignExtension.HashSize. Padding is read and written back
 * unchanged.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtHashOnly64
    {
        internal CryptoHashType SubType;
        internal UInt32 Padding;
        internal UInt64 HashOffset64;
        internal UInt64 HashLen64;
        internal Byte[] HashData;

        internal static ExtHashOnly64 FromStream(BinaryReader _reader)
        {
            var obj = new ExtHashOnly64();
            // The 8 bytes of sub-type and Padding put the two 64-bit fields at body offsets 8 and
            // 16, so the digest starts at 24. SHA512 (4) then reads 64 digest bytes.
            obj.SubType = (CryptoHashType)((Byte)_reader.ReadUInt32());
            obj.Padding = _reader.ReadUInt32();
            obj.HashOffset64 = _reader.ReadUInt64();
            obj.HashLen64 = _reader.ReadUInt64();
            obj.HashData = _reader.ReadBytes(SignExtension.HashSize[(Int32)obj.SubType]);
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write((UInt32)SubType);
            writer.Write(Padding);
            writer.Write(HashOffset64);
            writer.Write(HashLen64);
            writer.Write(HashData, 0, SignExtension.HashSize[(Int32)SubType]);
        }
    }
}
