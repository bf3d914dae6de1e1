/*
 * Reads and writes the outer header area: a first header copy, 148 opaque bytes, a second copy at
 * offset 256, then a 20-byte SHA-1 hash. Reading ends by seeking to the end of the 16384-byte
 * area, so the secure image is read next.
 */
using System.IO;

namespace FbFile.Core
{
  internal sealed class FbImageFileHeader
  {
    internal FbImgHeader FbHeader0;
    internal byte[] RsaHeader;
    internal FbImgHeader FbHeader1;
    internal byte[] FbHash;

    internal long _offsetHeader1 = 256;
    internal int _sizeFbImageHeader = 16384;

    internal FbImageFileHeader()
    {
      // Both fields hold the same object. Setting a field through either one, as
      // FbImageFile.ToStream does, changes both.
      this.FbHeader0 = this.FbHeader1 = new FbImgHeader(2U, 1U, 8195U, "boot_1", 0U);
      this.RsaHeader = new byte[148];
      this.FbHash = new byte[64];
    }

    internal static FbImageFileHeader FromStream(BinaryReader _reader)
    {
      var imageFileHeader = new FbImageFileHeader();
      if ((imageFileHeader.FbHeader0 = FbImgHeader.FromStream(_reader)) == null)
        return null;
      imageFileHeader.RsaHeader = _reader.ReadBytes(148);
      // Header0 is 64 bytes plus 148 opaque bytes, ending at 212. The 44 bytes up to 256 are
      // skipped.
      _reader.BaseStream.Position = imageFileHeader._offsetHeader1;
      imageFileHeader.FbHeader1 = FbImgHeader.FromStream(_reader);
      // The second copy ends at 256 + 64 = 320, where the 20-byte hash starts.
      imageFileHeader.FbHash = _reader.ReadBytes(20);
      _reader.BaseStream.Position = imageFileHeader._sizeFbImageHeader;
      return imageFileHeader;
    }

    internal void ToStream(BinaryWriter _writer, Stream stream)
    {
      this.FbHeader0.ToStream(_writer);
      _writer.Write(this.RsaHeader, 0, 148);
      _writer.BaseStream.Position = this._offsetHeader1;
      this.FbHeader1.ToStream(_writer);
      // The hash covers the stream from its current position to its end. The SHA-1 digest is
      // exactly 20 bytes.
      _writer.Write(this.FbHash = FileHelper.HashSum(CryptoHashType.SHA1, stream), 0, 20);
    }
  }
}
