using System.Collections.Generic;
using System.IO;

namespace FbFile.Core
{
  internal sealed class SecImgFile
  {
    internal SecImgHeader2 Header;
    internal byte[] Crypto;
    internal List<object> ListExtChunk;
    internal long OffsetRawImage;
    internal bool Is_End;

    internal SecImgFile()
    {
      this.ListExtChunk = new List<object>();
      this.Header = new SecImgHeader2();
    }

    internal static SecImgFile FromStream(BinaryReader _reader, uint _ver)
    {
      var secImgFile = new SecImgFile();
      if ((secImgFile.Header = SecImgHeader2.FromStream(_reader, _ver)) == null)
        return null;
      secImgFile.OffsetRawImage = _reader.BaseStream.Position;
      // Skips the payload when it ends at or before the stream end; otherwise the signature is read
      // right after the header.
      _reader.BaseStream.Position += _reader.BaseStream.Position + secImgFile.Header.ImageLength <= _reader.BaseStream.Length ? secImgFile.Header.ImageLength : 0L;
      secImgFile.Crypto = _reader.ReadBytes((int) secImgFile.Header.SigLength);
      object extChunk;
      // Extension chunks are read until the stream ends, none parses or one marks the end.
      while (_reader.BaseStream.Position < _reader.BaseStream.Length && (extChunk = SignExtension.FromStream(_reader)) != null)
      {
        secImgFile.ListExtChunk.Add(extChunk);
        if ((extChunk as SignExtension).Is_End)
        {
          secImgFile.Is_End = true;
          break;
        }
      }
      return secImgFile;
    }

    internal void ToStream(BinaryWriter _writer, Stream _fileStream)
    {
      // Builds a version-1 header with an empty name, offset 64 and no signature, sized by the
      // whole input stream.
      this.Header = new SecImgHeader2("", ImageHeaderVers.V1, 0U, 64U, 0U, _fileStream.Length);
      this.Header.ToStream(_writer);
      // The payload is copied from the input's current position, so the caller must have it at the
      // start.
      _fileStream.CopyTo(_writer.BaseStream);
    }
  }
}
