/*
 * Defines the tool's run modes and the compression formats, each keyed by a 16-bit code.
 */
namespace FbFile
{
    public enum ModeTool
    {
        pack,
        unpack,
        help
    }

    enum CompressType : ushort
    {
        bzip = 0x5A42,
        gzip = 0x8B1F,
        lzma = 0x005D,
        lzop = 0x4C89,
        lz4 = 0x2204,
        xz = 0x37FD,
        none = 0x0000
    }
}
