/*
 * Parses the secure-image header in the layout that SecImgHeader2 uses for version 1: magic, a
 * 32-byte ASCII name, the version, then six little-endian words for image length and offset, two
 * extension magics, and signature offset and length. Returns null when the magic differs.
 */
using System.IO;
using System.Text;

namespace FbFile.Core
{
  internal sealed class SecImgHeader1
  {
    internal uint Magic;
    internal string CustName;
    internal ImageHeaderVers ImgVersion;
    internal uint ImgLength;
    internal uint ImgOffset;
    internal uint ExtMagic1;
    internal uint ExtMagic2;
    internal uint SignOffset;
    internal uint SignLength;

    /// <summary>
    /// Same value as SecImgHeader2's magic, so either class accepts the same leading word.
    /// </summary>
    internal uint _magicSecImg = 1397969747;
    internal uint _subMagic1 = 2054781561;

    internal static SecImgHeader1 FromStream(BinaryReader _reader)
    {
      SecImgHeader1 img1Header = new SecImgHeader1();
      if ((img1Header.Magic = _reader.ReadUInt32()) != img1Header._magicSecImg)
        return null;
      // A one-element char array holds '\0', so this trims NULs like the other headers do.
      img1Header.CustName = Encoding.ASCII.GetString(_reader.ReadBytes(32), 0, 32).Trim(new char[1]);
      img1Header.ImgVersion = (ImageHeaderVers) _reader.ReadUInt32();
      img1Header.ImgLength = _reader.ReadUInt32();
      img1Header.ImgOffset = _reader.ReadUInt32();
      img1Header.ExtMagic1 = _reader.ReadUInt32();
      img1Header.ExtMagic2 = _reader.ReadUInt32();
      img1Header.SignOffset = _reader.ReadUInt32();
      img1Header.SignLength = _reader.ReadUInt32();
      return img1Header;
    }
  }
}
