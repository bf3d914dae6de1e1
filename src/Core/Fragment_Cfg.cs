/*
 * Eight-byte fragment configuration body: a UInt32 chunk size cast to CryptoChunkSize without a
 * check, then a UInt32 fragment count.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class Fragment_Cfg
    {
        internal CryptoChunkSize ChunkSize;
        internal UInt32 FragCount;

        internal static Fragment_Cfg FromStream(BinaryReader _reader)
        {
            var obj = new Fragment_Cfg();
            obj.ChunkSize = (CryptoChunkSize)_reader.ReadUInt32();
            obj.FragCount = _reader.ReadUInt32();
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write((UInt32)ChunkSize);
            writer.Write(FragCount);
        }
    }
}
