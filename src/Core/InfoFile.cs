/*
 * Holds a file name, hash and signature kinds, and extension sections for an image description;
 * FromStream returns a new empty instance without reading from the reader.
 */
using System.Collections.Generic;
using System.IO;

namespace FbFile.Core
{
  internal sealed class InfoFile
  {
    internal string FileName;
    internal CryptoHashType HashTypeFile;
    internal CryptoSignType SignTypeFile;
    internal List<object> ListExtSection;

    internal static InfoFile FromStream(BinaryReader _reader)
    {
      var infoFile = new InfoFile();
      return infoFile;
    }

    internal class ExtSection
    {
      internal ExtHeaderType TypeSection;
    }
  }
}
