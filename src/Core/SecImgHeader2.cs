/*
 * Reads and writes the secure-image header in two layouts, chosen by the outer header's version.
 * Version 1 copies the image length into both ImgLength and ImageLength, and the signature length
 * into both SignLength and SigLength. Version 2 puts the signature length first and stores a
 * 64-bit image length as two words, high word first. ToStream writes only the version 2 layout,
 * which is 64 bytes long.
 */
using System;
using System.IO;
using System.Text;

namespace FbFile.Core
{
  internal sealed class SecImgHeader2
  {
    internal uint Magic;
    internal string CustName;
    internal ImageHeaderVers ImgVersion;
    internal uint ImgLength;
    internal uint ExtMagic2;
    internal uint SignOffset;
    internal uint SignLength;
    internal uint SigLength;
    internal uint ImgOffset;
    internal uint ExtMagic;
    internal uint ExtHeaderLength;
    internal long ImageLength;

    internal uint _magicSecImg = 1397969747U;
    internal uint _subMagic1 = 2054781561U;
    internal uint _subMagic2 = 2071559033U;

       internal SecImgHeader2()
    {
    }

    /// <summary>
    /// Magic stays zero here; ToStream writes _magicSecImg itself. SecImgFile passes 64 as the
    /// offset, which is this header's written size.
    /// </summary>
    internal SecImgHeader2(
      string _custname,
      ImageHeaderVers vers,
      uint _sigLen,
      uint _offset,
      uint _extLen,
      long _imgLen)
    {
      this.CustName = _custname;
      this.ImgVersion = vers;
      this.SigLength = _sigLen;
      this.ImgOffset = _offset;
      this.ExtHeaderLength = _extLen;
      this.ImageLength = _imgLen;
    }

    internal static SecImgHeader2 FromStream(BinaryReader _reader, uint _ver)
    {
      SecImgHeader2 secImgHeader2 = new SecImgHeader2();
      if ((secImgHeader2.Magic = _reader.ReadUInt32()) != secImgHeader2._magicSecImg)
        return null;
      secImgHeader2.CustName = Encoding.ASCII.GetString(_reader.ReadBytes(32), 0, 32).Trim(new char[1]
      {
        char.MinValue
      });
      secImgHeader2.ImgVersion = (ImageHeaderVers) _reader.ReadUInt32();
      // A version other than 1 or 2 runs neither branch, so every field after ImgVersion stays
      // zero.
      if (_ver == 1)
      {
        secImgHeader2.ImageLength = secImgHeader2.ImgLength = _reader.ReadUInt32();
        secImgHeader2.ImgOffset = _reader.ReadUInt32();
        secImgHeader2.ExtMagic = _reader.ReadUInt32();
        secImgHeader2.ExtMagic2 = _reader.ReadUInt32();
        secImgHeader2.SignOffset = _reader.ReadUInt32();
        secImgHeader2.SigLength = secImgHeader2.SignLength = _reader.ReadUInt32();
      }
      else if (_ver == 2)
      {
        secImgHeader2.SigLength = _reader.ReadUInt32();
        secImgHeader2.ImgOffset = _reader.ReadUInt32();
        secImgHeader2.ExtMagic = _reader.ReadUInt32();
        secImgHeader2.ExtHeaderLength = _reader.ReadUInt32();
        // C# evaluates left to right, so the first word read is the high half. For example, words
        // 1 and 16 give 0x1_0000_0010.
        secImgHeader2.ImageLength = ((long) _reader.ReadUInt32() << 32) | _reader.ReadUInt32();
      }
      return secImgHeader2;
    }

    internal void ToStream(BinaryWriter _writer)
    {
      _writer.Write(this._magicSecImg);
      long position = _writer.BaseStream.Position;
      // The name bytes are written raw, with no length prefix, and the position is reset to keep
      // the name field exactly 32 bytes after the magic.
      _writer.Write(Encoding.ASCII.GetBytes(this.CustName));
      _writer.BaseStream.Position = 32L + position;
      _writer.Write((uint) this.ImgVersion);
      _writer.Write(this.SigLength);
      _writer.Write(this.ImgOffset);
      // The extension magic is always written as the constant, whatever ExtMagic holds.
      _writer.Write(this._subMagic2);
      _writer.Write(this.ExtHeaderLength);
      // For example, an ImageLength of 0x1_4000_0000 writes 1 and then 0x40000000.
      _writer.Write((uint) ((ulong) this.ImageLength >> 32));
      _writer.Write((uint) (this.ImageLength & uint.MaxValue));
    }
  }
}
