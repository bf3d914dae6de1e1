/*
 * Small byte and stream helpers for the header and stream code: page rounding, compression-code
 * lookup, hashing a stream, hex printing, and conversions between byte arrays and integers in
 * either byte order. The reversal pair moves a value through unmanaged memory, so the bytes of any
 * marshalable struct can be flipped without type-specific code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using FbFile.Core;

namespace FbFile
{
    internal static class FileHelper
    {
        /// <summary>
        /// Returns the next page boundary without moving the reader. Position 5000 with page 4096
        /// gives 8192, while 8192 stays 8192. A pageSize of zero throws DivideByZeroException.
        /// </summary>
        internal static long SetPosToPageSize(BinaryReader _reader, long pageSize)
        {
            long pages = _reader.BaseStream.Position / pageSize;
            return _reader.BaseStream.Position % pageSize == 0L ? _reader.BaseStream.Position : (pages + 1L) * pageSize;
        }

        /// <summary>
        /// Unknown codes map to none, so callers treat them as uncompressed.
        /// </summary>
        internal static CompressType GetCompessType(ushort _type)
        {
            CompressType compressType = CompressType.none;
            switch (_type)
            {
                case (ushort)CompressType.lz4:
                    compressType = CompressType.lz4;
                    break;
                case (ushort)CompressType.lzop:
                    compressType = CompressType.lzop;
                    break;
                case (ushort)CompressType.gzip:
                    compressType = CompressType.gzip;
                    break;
                case (ushort)CompressType.xz:
                    compressType = CompressType.xz;
                    break;
                case (ushort)CompressType.bzip:
                    compressType = CompressType.bzip;
                    break;
                case (ushort)CompressType.lzma:
                    compressType = CompressType.lzma;
                    break;
            }
            return compressType;
        }

        /// <summary>
        /// Hashes from the stream's current position to its end. Unlisted hash types return null.
        /// </summary>
        internal static byte[] HashSum(CryptoHashType hashType, Stream stream)
        {
            switch (hashType)
            {
                case CryptoHashType.MD5:
                    var md5 = MD5.Create();
                    return md5.ComputeHash(stream);
                case CryptoHashType.SHA1:
                    var sha1 = new SHA1CryptoServiceProvider();
                    return sha1.ComputeHash(stream);
                case CryptoHashType.SHA256:
                    var sha256 = SHA256.Create();
                    return sha256.ComputeHash(stream);
                case CryptoHashType.SHA512:
                    var sha512 = new SHA512Managed();
                    return sha512.ComputeHash(stream);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Prints hex with a space after each fourth byte. For example, bytes 01 to 05 print
        /// "01020304 05".
        /// </summary>
        internal static void PrintByteArray(byte[] array)
        {
            for (int index = 0; index < array.Length; ++index)
            {
                Console.Write(string.Format("{0:X2}", array[index]));
                if (index % 4 == 3)
                    Console.Write(" ");
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Treats the input as big-endian, up to 4 bytes. {0x01, 0x02} becomes {0x02, 0x01, 0, 0},
        /// which is 258. More than 4 bytes overflows the buffer.
        /// </summary>
        public static int ReversToInt(byte[] _data)
        {
            var bytes = new byte[4];
            for (int index = 0; index < _data.Length; ++index)
                bytes[index] = _data[_data.Length - index - 1];
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// Treats the input as little-endian and zero-pads it. {0x01, 0x02} gives 513.
        /// </summary>
        public static int BytesToInt(byte[] _data)
        {
            var bytes = new byte[4];
            for (int index = 0; index < _data.Length; ++index)
                bytes[index] = _data[index];
            return BitConverter.ToInt32(bytes, 0);
        }

        private static byte[] Reversal(byte[] data)
        {
            var reversed = new byte[data.Length];
            for (int index = 0; index < reversed.Length; ++index)
                reversed[index] = data[data.Length - index - 1];
            return reversed;
        }

        /// <summary>
        /// Reads exactly the size of T, reverses the bytes, and reinterprets them as T. This is how
        /// FbImgHeader reads the chunk size.
        /// </summary>
        public static T ReadReversalValue<T>(BinaryReader reader) where T : struct
        {
            int cb = Marshal.SizeOf(typeof(T));
            IntPtr pointer = Marshal.AllocHGlobal(cb);
            try
            {
                Marshal.Copy(Reversal(reader.ReadBytes(cb)), 0, pointer, cb);
                return (T)Marshal.PtrToStructure(pointer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
        }

        /// <summary>
        /// Returns a T whose bytes are reversed. For example, uint 0x00002003 becomes 0x03200000.
        /// Applying it twice gives back the original.
        /// </summary>
        public static T WriteReversalValue<T>(T item) where T : struct
        {
            int cb = Marshal.SizeOf(typeof(T));
            var destination = new byte[cb];
            IntPtr pointer = Marshal.AllocHGlobal(cb);
            try
            {
                Marshal.StructureToPtr(item, pointer, false);
                Marshal.Copy(pointer, destination, 0, cb);
                Marshal.Copy(Reversal(destination), 0, pointer, cb);
                return (T)Marshal.PtrToStructure(pointer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
        }
    }
}
