/*
 * Parses a verification table: a UInt32 count, then that many UInt32 offsets, then that many
 * UInt32 lengths, filling two parallel arrays of the same size. FromStream never sets ChunkSize,
 * so it keeps its initializer.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtCfg
    {
        internal UInt32 VerifyCount;
        internal UInt32[] VerifyOffsets;
        internal UInt32[] VerifyLengths;
        internal UInt32 ChunkSize = 0;

        internal static ExtCfg FromStream(BinaryReader _reader)
        {
            ExtCfg obj = new ExtCfg();
            obj.VerifyCount = _reader.ReadUInt32();
            Int64 remaining = _reader.BaseStream.Length - _reader.BaseStream.Position;
            // The Int64 cast keeps count*8 from overflowing. A count of 3 needs 24 bytes left, so
            // a count too large for the stream throws before any array is allocated.
            if (remaining < 0 || (Int64)obj.VerifyCount * 2 * sizeof(UInt32) > remaining)
                throw new EndOfStreamException();
            obj.VerifyOffsets = new UInt32[obj.VerifyCount];
            obj.VerifyLengths = new UInt32[obj.VerifyCount];
            for (var i = 0; i < obj.VerifyCount; i++)
                obj.VerifyOffsets[i] = _reader.ReadUInt32();

            for (var i = 0; i < obj.VerifyCount; i++)
                obj.VerifyLengths[i] = _reader.ReadUInt32();

            return obj;
        }
    }
}
