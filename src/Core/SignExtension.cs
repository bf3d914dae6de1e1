/*
 * Parses and writes one header extension record: a UInt32 magic, a UInt32 type, then a body that
 * depends on the type. FromStream checks the magic, reads the type and passes the reader to the
 * matching body class, storing its result in ExtObject. End_Mark sets Is_End and reads nothing
 * more, and unknown types leave ExtObject null. ToStream writes in the same order, and the body
 * classes size their digest and signature blocks from the shared tables here.
 */
using System;
using System.IO;

namespace FbFile.Core
{
    internal class SignExtension
    {
        #region Head static
        internal static UInt32 _headerExtMagic = 0x45454545u;
        internal UInt32 _extSubMagic = 0x7A797A79;
        internal UInt32 _extSubMagicV4 = 0x7B797B79;

        // 对应Util_GetHashSize
        internal static Int32[] HashSize = { 0, 16, 20, 32, 64 };
        // 对应Crypto_DigestInfoSize
        internal static UInt32[] SignSize = { 0, 64, 128, 256 };
        #endregion

        internal UInt32 ExtMagic;
        internal ExtHeaderType ExtType = ExtHeaderType.Unknown;
        internal object ExtObject;

        internal Int32 MAX_VERITY_COUNT = 32;
        internal bool Is_End = false;

        #region Static methods
        internal static SignExtension FromStream(BinaryReader _reader)
        {
            var obj = new SignExtension();
            if ((obj.ExtMagic = _reader.ReadUInt32()) != _headerExtMagic)
            {
                // Stepping back over the four magic bytes leaves the stream where it was, so the
                // caller can read something else there. This needs a seekable stream.
                _reader.BaseStream.Position -= 4;
                return null;
            }

            obj.ExtType = (ExtHeaderType)_reader.ReadUInt32();

            switch (obj.ExtType)
            {
                case ExtHeaderType.Crypto: obj.ExtObject = ExtCrypto.FromStream(_reader); break;
                case ExtHeaderType.Frag_Cfg: obj.ExtObject = Fragment_Cfg.FromStream(_reader); break;
                case ExtHeaderType.Hash_Only: obj.ExtObject = ExtHashOnly.FromStream(_reader); break;
                case ExtHeaderType.Hash_Only_64: obj.ExtObject = ExtHashOnly64.FromStream(_reader); break;
                case ExtHeaderType.Hash_Sig: obj.ExtObject = ExtHashSig.FromStream(_reader); break;
                case ExtHeaderType.Sparse: obj.ExtObject = ExtSparse.FromStream(_reader); break;

                case ExtHeaderType.End_Mark: obj.Is_End = true; break;
                default: break;
            }
            return obj;
        }
        #endregion

        #region instance method
        internal void ToStream(BinaryWriter _writer)
        {
            // The static magic is written, not ExtMagic, and Is_End is not checked: ExtType alone
            // decides the body.
            _writer.Write(_headerExtMagic);
            _writer.Write((UInt32)ExtType);

            switch (ExtType)
            {
                // ExtObject must be the class that matches ExtType. Otherwise the as cast gives
                // null and the call throws.
                case ExtHeaderType.Crypto: (ExtObject as ExtCrypto).ToStream(_writer); break;
                case ExtHeaderType.Frag_Cfg: (ExtObject as Fragment_Cfg).ToStream(_writer); break;
                case ExtHeaderType.Hash_Only: (ExtObject as ExtHashOnly).ToStream(_writer); break;
                case ExtHeaderType.Hash_Only_64: (ExtObject as ExtHashOnly64).ToStream(_writer); break;
                case ExtHeaderType.Sparse: (ExtObject as ExtSparse).ToStream(_writer); break;
                case ExtHeaderType.Hash_Sig: (ExtObject as ExtHashSig).ToStream(_writer); break;


                // The end mark has no body: the magic and type above are the whole record.
                case ExtHeaderType.End_Mark: break;
                default: break;
            }
        }
        #endregion
    }
}
