/*
 * Models one 64-byte header record: magic, version, hash count, chunk size, a 32-byte ASCII name,
 * the image size and reserved filler. The version selects a 4- or 8-byte size field and a 12- or
 * 8-byte reserve, so both layouts total 64 bytes. FromStream returns null on a wrong magic and
 * throws on versions other than 1 and 2; ToStream writes the same layout back.
 */
using System;
using System.IO;
using System.Text;

namespace FbFile.Core
{
  internal sealed class FbImgHeader
  {
    internal uint Magic;
    internal uint FbHeaderVersion;
    internal uint HashCount;
    internal uint ChunkSize;
    internal string PartName;
    internal ulong ImgSize;
    internal byte[] Rezerv;

    /// <summary>
    /// Compared with the first four bytes, read as a little-endian uint.
    /// </summary>
    internal uint _magicFbImg = 1178748482;
    /// <summary>
    /// Both layouts add up to this: 16 bytes of words, 32 bytes of name and 16 bytes of size plus
    /// reserve.
    /// </summary>
    private int _sizeFbHeader = 64;

    internal FbImgHeader()
    {
    }

    internal FbImgHeader(uint ver, uint count, uint sizeChunk, string name, uint sizeImg)
    {
      this.FbHeaderVersion = ver;
      this.HashCount = count;
      this.ChunkSize = sizeChunk;
      this.PartName = name;
      this.ImgSize = sizeImg;
      // The reserve length keeps the record at 64 bytes. A size of 4 + 12 or 8 + 8 bytes fills the
      // same 16 bytes.
      this.Rezerv = ver == 1 ? new byte[12] : new byte[8];
    }

    internal static FbImgHeader FromStream(BinaryReader _reader)
    {
      var imgHeader = new FbImgHeader();
      if ((imgHeader.Magic = _reader.ReadUInt32()) != imgHeader._magicFbImg)
        return null;
      imgHeader.FbHeaderVersion = _reader.ReadUInt32();
      imgHeader.HashCount = _reader.ReadUInt32();
      imgHeader.ChunkSize = FileHelper.ReadReversalValue<uint>(_reader);
      // The name field is NUL-padded, so NULs are trimmed from both ends.
      imgHeader.PartName = Encoding.ASCII.GetString(_reader.ReadBytes(32), 0, 32).Trim(new char[1]
      {
        char.MinValue
      });
      if (imgHeader.FbHeaderVersion == 1U)
      {
        imgHeader.ImgSize = _reader.ReadUInt32();
        imgHeader.Rezerv = _reader.ReadBytes(12);
      }
      else if (imgHeader.FbHeaderVersion == 2U)
      {
        imgHeader.ImgSize = _reader.ReadUInt64();
        imgHeader.Rezerv = _reader.ReadBytes(8);
      }
      else
        throw new Exception(" E: This header version is not support.");
      return imgHeader;
    }

    internal void ToStream(BinaryWriter _writer)
    {
      _writer.Write(this._magicFbImg);
      _writer.Write(this.FbHeaderVersion);
      _writer.Write(this.HashCount);
      // ChunkSize is written byte-reversed while the other words are little-endian; FromStream
      // reverses it back.
      _writer.Write(FileHelper.WriteReversalValue<uint>(this.ChunkSize));
      long position = _writer.BaseStream.Position;
      // Only the name's own bytes are written. Any gap up to 32 bytes keeps what the stream
      // already holds, which is NULs in FbImageFile's zeroed buffer.
      _writer.Write(Encoding.ASCII.GetBytes(this.PartName));
      _writer.BaseStream.Position = 32L + position;
      // Version 1 stores the size in 4 bytes, version 2 in 8, as FromStream reads them.
      if (this.FbHeaderVersion == 1)
        _writer.Write((uint) this.ImgSize);
      else
        _writer.Write(this.ImgSize);
      // The Rezerv array must be at least this long, as the constructor and FromStream make it.
      _writer.Write(this.Rezerv, 0, this.FbHeaderVersion == 1 ? 12 : 8);
    }
  }
}
