/*
 * Stream-to-stream helpers that move an exact byte count in fixed-size chunks, plus gzip compress
 * and decompress paths built on them. CopyDecompress reads a two-byte code to pick a path, then
 * steps back so the copy starts at that code; CopyCompress picks the path by a type the caller
 * passes in. Zero lengths and non-positive buffer sizes throw ArgumentException.
 */
using System;
using System.IO;
using System.IO.Compression;
using FbFile.Core;

namespace FbFile
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// 134217728 bytes is 128 MiB, the chunk size used by the gzip paths.
        /// </summary>
        public static int _bufferLength = 134217728;

        public static void CopyData(this Stream srcStream, Stream destStream, ulong length)
        {
            // Copies in 4096-byte chunks.
            srcStream.CopyData(destStream, length, 4096);
        }

        public static void CopyData(this Stream srcStream, Stream destStream, ulong length, int bufferSize)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            if (bufferSize <= 0)
                throw new ArgumentException();
            var buffer = new byte[bufferSize];
            // Copies whole buffers, then the remainder; e.g. 10000 bytes with 4096 gives two full
            // reads and 1808. Each read waits for its full count, so only the source's end makes the
            // total shorter.
            ulong fullBuffers = length / (uint)buffer.Length;
            for (uint index = 0; index < fullBuffers; ++index)
                destStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer, buffer.Length, false));
            int rest = (int)(length % (ulong)buffer.Length);
            destStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer.AsSpan(0, rest), rest, false));
        }

        /// <summary>
        /// Performs the same chunked copy as the overload above.
        /// </summary>
        public static void CopyData(this Stream srcStream, Stream destStream, ulong length, int offset, int bufferSize)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            if (bufferSize <= 0)
                throw new ArgumentException();
            var buffer = new byte[bufferSize];
            ulong fullBuffers = length / (uint)buffer.Length;
            for (uint index = 0; index < fullBuffers; ++index)
                destStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer, buffer.Length, false));
            int rest = (int)(length % (ulong)buffer.Length);
            destStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer.AsSpan(0, rest), rest, false));
        }

        public static long CopyDecompress(this Stream srcStream, Stream destStream, ulong length)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            long num = 0;
            // The code is read as a little-endian ushort. Stepping back 2 bytes needs a seekable
            // stream and keeps the code in the copied data.
            CompressType compressType = FileHelper.GetCompessType(new BinaryReader(srcStream).ReadUInt16());
            srcStream.Position -= 2L;
            switch (compressType)
            {
                case CompressType.none:
                    srcStream.CopyData(destStream, length);
                    num = (long)length;
                    break;
                case CompressType.bzip:
                    break;
                case CompressType.gzip:
                    num = srcStream.CopyGzipDecomp(destStream, length, _bufferLength);
                    break;
                default:
                    // The other recognised types are copied as stored.
                    srcStream.CopyData(destStream, length);
                    break;
            }
            return num;
        }

        public static long CopyCompress(this Stream srcStream, Stream destStream, ulong length, CompressType type)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            long num = 0;
            switch (type)
            {
                case CompressType.none:
                    srcStream.CopyData(destStream, length);
                    num = (long)length;
                    break;
                case CompressType.gzip:
                    num = srcStream.CopyGzipCompress(destStream, length, _bufferLength);
                    break;
            }
            return num;
        }

        public static long CopyGzipDecomp(this Stream srcStream, Stream destStream, ulong length, int bufferSize)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            if (bufferSize <= 0)
                throw new ArgumentException();
            // The compressed bytes are buffered whole before GZipStream reads them, so memory use
            // grows with length.
            var memoryStream = new MemoryStream((int)length);
            srcStream.CopyData(memoryStream, length, bufferSize);
            memoryStream.Position = 0L;
            using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress, false))
                gzipStream.CopyTo(destStream);
            // Returns the destination's total length, which equals the decompressed size only when
            // the destination started empty.
            return destStream.Length;
        }

        public static long CopyGzipCompress(this Stream srcStream, Stream destStream, ulong length, int bufferSize)
        {
            if (length <= 0UL)
                throw new ArgumentException();
            if (bufferSize <= 0)
                throw new ArgumentException();
            var buffer = new byte[bufferSize];
            var memoryStream = new MemoryStream();
            ulong fullBuffers = length / (ulong)buffer.Length;
            for (ulong index = 0; index < fullBuffers; ++index)
                memoryStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer, buffer.Length, false));
            int rest = (int)(length % (ulong)buffer.Length);
            memoryStream.Write(buffer, 0, srcStream.ReadAtLeast(buffer.AsSpan(0, rest), rest, false));
            memoryStream.Position = 0L;
            long position = destStream.Position;
            // leaveOpen keeps destStream usable, and disposing the gzip stream flushes its last
            // block before the position is measured.
            using (var gzipStream = new GZipStream(destStream, CompressionMode.Compress, true))
                memoryStream.CopyTo(gzipStream);
            // The result is the number of compressed bytes written by this call.
            return destStream.Position - position;
        }
    }
}
