/*
 * Sparse extension body: four UInt32 size fields followed by a fixed 300-byte data block, written
 * back in the same order.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtSparse
    {
        internal UInt32 HeaderSize;
        internal UInt32 SigSize;
        internal UInt32 HashSize;
        internal UInt32 ExtSize;
        internal Byte[] SparseData;

        internal static ExtSparse FromStream(BinaryReader _reader)
        {
            var obj = new ExtSparse();
            obj.HeaderSize = _reader.ReadUInt32();
            obj.SigSize = _reader.ReadUInt32();
            obj.HashSize = _reader.ReadUInt32();
            obj.ExtSize = _reader.ReadUInt32();
            // ReadBytes returns fewer than 300 bytes if the stream ends early. ToStream then
            // throws, because it always writes exactly 300.
            obj.SparseData = _reader.ReadBytes(300);
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(HeaderSize);
            writer.Write(SigSize);
            writer.Write(HashSize);
            writer.Write(ExtSize);
            writer.Write(SparseData, 0, 300);
        }
    }
}
