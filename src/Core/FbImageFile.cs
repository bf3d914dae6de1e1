/*
 * Pairs the fixed-size outer header with the secure image that follows it. FromStream reads the
 * outer header, then passes its version to the secure image so the inner header is parsed in the
 * matching layout. ToStream works the other way round: it builds the secure image in memory, fills
 * a header buffer whose hash covers that image, and writes the header and then the image.
 */
using System;
using System.IO;

namespace FbFile.Core
{
  internal sealed class FbImageFile
  {
    internal FbImageFileHeader FbImageHeader;
    internal SecImgFile FileImage;

    internal int _offsetFbHash = 320;
    internal int _hashSize = 20;
    /// <summary>
    /// This matches FbImageFileHeader's header area size, so a packed file has its secure image at
    /// byte 16384, which is where reading seeks.
    /// </summary>
    internal int _headerSize = 16384;

    internal FbImageFile()
    {
      this.FbImageHeader = new FbImageFileHeader();
      this.FileImage = new SecImgFile();
    }

    internal static FbImageFile FromStream(BinaryReader _reader)
    {
      var imageFile = new FbImageFile();
      // Null means the outer magic did not match; the caller reports this as a non-FB file.
      if ((imageFile.FbImageHeader = FbImageFileHeader.FromStream(_reader)) == null)
        return null;
      imageFile.FileImage = SecImgFile.FromStream(_reader, imageFile.FbImageHeader.FbHeader0.FbHeaderVersion);
      return imageFile;
    }

    internal void ToStream(BinaryWriter _writer, Stream _inStream, string fileName)
    {
      var _fileStream = new MemoryStream();
      this.FileImage.ToStream(new BinaryWriter(_fileStream), _inStream);
      _inStream.Position = _fileStream.Position = 0L;
      _inStream.Position = 0L;
      _fileStream.Position = 0L;
      // The buffer is fixed and zeroed, so unwritten header bytes stay zero. A MemoryStream over a
      // fixed array cannot grow past 16384 bytes.
      byte[] buffer = new byte[this._headerSize];
      var output = new MemoryStream(buffer);
      using (var binaryWriter = new BinaryWriter(output))
      {
        // Both headers record the raw payload length. Unpack later copies exactly this many bytes
        // from the payload offset.
        this.FbImageHeader.FbHeader0.ImgSize = this.FbImageHeader.FbHeader1.ImgSize = (ulong) _inStream.Length;
        this.FbImageHeader.FbHeader0.PartName = this.FbImageHeader.FbHeader1.PartName = fileName;
        this.FbImageHeader.ToStream(binaryWriter, _fileStream);
        output.Position = 0L;
        // The MemoryStream's length is the whole buffer, so all 16384 bytes are emitted, padding
        // included.
        output.CopyTo(_writer.BaseStream);
      }
      // The header hashed the secure image to its end, so it is rewound before it is copied out.
      _fileStream.Position = 0L;
      _fileStream.CopyTo(_writer.BaseStream);
    }
  }
}
