/*
 * Runs the built FbFile.dll as a separate process inside a fresh temporary folder and checks what
 * it prints and which files it writes. Input files are filled with seeded random bytes, and FB
 * images are built byte by byte with every extension record type. Unpack output can then be
 * compared with known payloads, and FbImageFile.FromStream can be compared with known signatures
 * and record order. Each instance owns its folder, and Dispose deletes that folder with everything
 * in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using FbFile.Core;
using Xunit;

namespace FbFile.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts in its own empty folder.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("fbfile").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Starts the built FbFile.dll in the test folder, as a user runs it, and returns what it prints.
        /// </summary>
        private string _Run(params string[] args)
        {
            // Falls back to "dotnet" on the PATH when DOTNET_HOST_PATH is not set.
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = _dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "FbFile.dll"));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            using (var process = Process.Start(info))
            {
                // Closing stdin means any console read in the program meets end of input instead
                // of waiting forever.
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit, so a full pipe buffer cannot block
                // the child while the test waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Error cases must still exit with 0, which ErrorsArePrintedLines relies on.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private byte[] _WriteInput(string name, int length)
        {
            var data = new byte[length];
            // Seeding with the length gives the same bytes for the same size, so both 5000-byte
            // inputs are identical.
            new Random(length).NextBytes(data);
            // For a bare name such as "plain.bin" the directory part is empty, so this creates
            // nothing new.
            Directory.CreateDirectory(Path.Combine(_dir, Path.GetDirectoryName(name)));
            File.WriteAllBytes(Path.Combine(_dir, name), data);
            return data;
        }

        /// <summary>
        /// Builds an FB image by hand: the FB header of the given version, the secure-image header
        /// at 16384, the payload, then the signature and the extension records.
        /// </summary>
        private static byte[] _BuildImage(uint version, byte[] payload, byte[] signature, byte[] records)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The four uints and 32 zero bytes fill 48 bytes, so the payload length lands at
            // offset 48, where the pack test reads it.
            writer.Write(0x46424642u);
            writer.Write(version);
            writer.Write(1u);
            writer.Write(0u);
            writer.Write(new byte[32]);
            // Version 1 stores a 32-bit length and 12 padding bytes, while other versions store 64
            // bits and 8 padding bytes. Both make the FB header 64 bytes.
            if (version == 1)
            {
                writer.Write((uint)payload.Length);
                writer.Write(new byte[12]);
            }
            else
            {
                writer.Write((ulong)payload.Length);
                writer.Write(new byte[8]);
            }
            // Writing past the end of a MemoryStream fills the gap with zeros, so everything
            // between the header and 16384 reads as zero.
            stream.Position = 16384;
            writer.Write(0x53535353u);
            writer.Write(new byte[32]);
            writer.Write(1u);
            // The secure header is 4 + 32 + 4 + 24 = 64 bytes, so the payload starts at 16448. In
            // version 1 the fifth word equals the signature's offset inside the secure image, for
            // example 64 + 3000 = 3064.
            uint[] words = version == 1
                ? new uint[] { (uint)payload.Length, 64, 0, 0, 64 + (uint)payload.Length, (uint)signature.Length }
                : new uint[] { (uint)signature.Length, 64, 0, 0, 0, (uint)payload.Length };
            foreach (uint word in words)
                writer.Write(word);
            writer.Write(payload);
            writer.Write(signature);
            writer.Write(records);
            return stream.ToArray();
        }

        /// <summary>
        /// One record of each extension type, bodies sized as the readers expect, then the end mark.
        /// </summary>
        private static byte[] _AllRecords()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Every record begins with the 0x45454545 mark and its type, followed by its fixed
            // words.
            void Record(ExtHeaderType type, params uint[] words)
            {
                writer.Write(0x45454545u);
                writer.Write((uint)type);
                foreach (uint word in words)
                    writer.Write(word);
            }
            Record(ExtHeaderType.Crypto, 0x00010102u);
            Record(ExtHeaderType.Frag_Cfg, 1024 * 1024, 1);
            Record(ExtHeaderType.Hash_Only, (uint)CryptoHashType.SHA1, 0, 16);
            // The body is 20 bytes, the size of a SHA-1 digest.
            writer.Write(new byte[20]);
            Record(ExtHeaderType.Hash_Sig, (uint)CryptoSignType.RSA512, (uint)CryptoHashType.MD5, 0, 16);
            // The body is 64 bytes for a 512-bit RSA signature plus 16 bytes for an MD5 digest.
            writer.Write(new byte[64 + 16]);
            Record(ExtHeaderType.Sparse, 1, 2, 3, 4);
            writer.Write(new byte[300]);
            Record(ExtHeaderType.Hash_Only_64, (uint)CryptoHashType.SHA256, 0, 0, 0, 16, 0);
            // The body is 32 bytes, the size of a SHA-256 digest.
            writer.Write(new byte[32]);
            // The end mark carries no words, and nothing follows it.
            Record(ExtHeaderType.End_Mark);
            return stream.ToArray();
        }

        [Fact]
        public void HelpPrintsBannerWithNoArgumentsAndForEachHelpKey()
        {
            // The first set of arguments is empty, to check that running with no arguments also
            // prints the banner.
            foreach (string[] args in new[] { new string[0], new[] { "/h" }, new[] { "-h" }, new[] { "/?" }, new[] { "/help" }, new[] { "--help" } })
            {
                string output = _Run(args);
                Assert.Contains("FbFile, version 1.0", output);
                Assert.Contains("Copyright", output);
            }
        }

        [Fact]
        public void PackWritesHeadersAndPayloadIntoFolderNamedAfterOutput()
        {
            byte[] input = _WriteInput("in/boot.bin", 5000);

            Assert.Contains("Pack FB-file", _Run("pack", "in/boot.bin", "out/boot.img"));

            // The output folder gets a subfolder named after the output file without its
            // extension.
            byte[] image = File.ReadAllBytes(Path.Combine(_dir, "out", "boot", "boot.img"));
            Assert.Equal(0x46424642u, BitConverter.ToUInt32(image, 0));
            // Pack writes the 64-bit length form, the same as non-version-1 images in _BuildImage.
            Assert.Equal(5000UL, BitConverter.ToUInt64(image, 48));
            Assert.Equal(0x53535353u, BitConverter.ToUInt32(image, 16384));
            // The payload runs from offset 16448 to the end, so this packed image has no trailing
            // signature or records.
            Assert.Equal(input, image.Skip(16448).ToArray());
            // The header holds the secure image's SHA-1, and its chunk size reads back as written.
            Assert.Equal(SHA1.HashData(image.Skip(16384).ToArray()), image.Skip(320).Take(20).ToArray());
            // Reading the image back through the library parser checks that pack and FromStream
            // agree on the header layout.
            Assert.Equal(8195u, FbImageFile.FromStream(new BinaryReader(new MemoryStream(image))).FbImageHeader.FbHeader0.ChunkSize);
        }

        [Fact]
        public void UnpackGivesBackPackedInputAndNeverOverwritesTheImage()
        {
            byte[] input = _WriteInput("in/boot.bin", 5000);
            _Run("pack", "in/boot.bin", "out/boot.img");
            Directory.CreateDirectory(Path.Combine(_dir, "un"));

            Assert.Contains("FB-file boot.img unpacked", _Run("unpack", "out/boot/boot.img", "un"));
            Assert.Equal(input, File.ReadAllBytes(Path.Combine(_dir, "un", "boot.img")));

            string imagePath = Path.Combine(_dir, "out", "boot", "boot.img");
            byte[] image = File.ReadAllBytes(imagePath);
            // Leaving out the destination must fail with a message. The full byte comparison below
            // proves that no partial write touched the image.
            Assert.Contains("cannot access", _Run("unpack", "out/boot/boot.img"));
            Assert.Equal(image, File.ReadAllBytes(imagePath));
        }

        [Theory]
        [InlineData(1u)]
        [InlineData(2u)]
        public void UnpackReadsSignatureAndEveryExtensionRecordAfterPayload(uint version)
        {
            byte[] payload = _WriteInput("payload.bin", 3000);
            byte[] signature = Enumerable.Repeat((byte)0x5A, 16).ToArray();
            // Both versions get the same records, so only the header layouts differ between the
            // two runs.
            byte[] image = _BuildImage(version, payload, signature, _AllRecords());
            File.WriteAllBytes(Path.Combine(_dir, "boot.img"), image);
            Directory.CreateDirectory(Path.Combine(_dir, "un"));

            Assert.Contains("unpacked", _Run("unpack", "boot.img", "un"));
            Assert.Equal(payload, File.ReadAllBytes(Path.Combine(_dir, "un", "boot.img")));

            FbImageFile read = FbImageFile.FromStream(new BinaryReader(new MemoryStream(image)));
            // The signature comes back only if the reader used the length word to find it right
            // after the payload.
            Assert.Equal(signature, read.FileImage.Crypto);
            Assert.True(read.FileImage.Is_End);
            Assert.Equal(
                new[] { ExtHeaderType.Crypto, ExtHeaderType.Frag_Cfg, ExtHeaderType.Hash_Only, ExtHeaderType.Hash_Sig, ExtHeaderType.Sparse, ExtHeaderType.Hash_Only_64, ExtHeaderType.End_Mark },
                read.FileImage.ListExtChunk.Select(chunk => ((SignExtension)chunk).ExtType));
        }

        [Fact]
        public void ErrorsArePrintedLines()
        {
            _WriteInput("plain.bin", 100);
            // A version 3 header with an empty signature and no records is enough to trigger the
            // unsupported-version path.
            File.WriteAllBytes(Path.Combine(_dir, "v3.img"), _BuildImage(3, new byte[10], new byte[0], new byte[0]));

            // Every failure below is a printed message, because _Run already asserts exit code 0.
            Assert.Contains("is not Fb", _Run("unpack", "plain.bin", "."));
            Assert.Contains("not found", _Run("unpack", "missing.img", "."));
            Assert.Contains("not support", _Run("unpack", "v3.img", "."));
            Assert.Contains("Invalid parameters", _Run("bogus", "plain.bin"));
            Assert.Contains("Not enough parameter", _Run("pack", "plain.bin"));
        }
    }
}
