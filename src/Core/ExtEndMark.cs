/*
 * Reads or writes an end-of-extensions record: the shared header magic followed by a UInt32 type.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal sealed class ExtEndMark
    {
        internal UInt32 Magic;
        internal ExtHeaderType ExtType;

        internal static ExtEndMark FromStream(BinaryReader _reader)
        {
            var obj = new ExtEndMark();
            // Unlike SignExtension.FromStream, a wrong magic returns null without rewinding the
            // stream.
            if ((obj.Magic = _reader.ReadUInt32()) != SignExtension._headerExtMagic) return null;
            obj.ExtType = (ExtHeaderType)_reader.ReadUInt32();
            return obj;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(SignExtension._headerExtMagic);
            // ToStream ignores Magic and ExtType and writes UInt32.MaxValue, the End_Mark value,
            // so any instance is written as an end mark.
            writer.Write(UInt32.MaxValue);
        }
    }
}
