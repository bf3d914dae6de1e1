/*
 * Console entry point: parses the arguments, then shows help, packs a raw file into an image, or
 * unpacks the raw payload from one. Static fields carry the current image, description and
 * arguments between steps, so _ParseArgs must run before _Execute reads _currentArgs. Any
 * exception is caught in Main, and only its message is printed.
 */
using System;
using System.IO;
using System.Reflection;
using FbFile.Core;

namespace FbFile
{
    internal sealed class Program
    {
        /// <summary>
        /// Pack writes through this fresh instance. Unpack replaces it with the parsed image, or
        /// with null when parsing fails.
        /// </summary>
        private static FbImageFile _currentAppImage = new FbImageFile();
        private static InfoFile _currentInfo = new InfoFile();
        private static CommandLineArgs _currentArgs;

        private static void Main(string[] args)
        {
            try
            {
                // Help is shown when no arguments are given or the first one is a help key.
                if (!_ParseArgs(args) || _currentArgs.Mode == ModeTool.help)
                    _ShowHelp();
                else
                    _Execute(_currentArgs);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("  {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns false only for null or empty input, which leads to help. An unknown key throws
        /// instead.
        /// </summary>
        private static bool _ParseArgs(string[] args)
        {
            if (args == null || args.Length <= 0)
                return false;
            _currentArgs = CommandLineArgs.FromListArgs(args);
            if (_currentArgs == null)
                throw new Exception("\n E: Invalid parameters.\nUse command /h or /?");
            return true;
        }

        private static void _ShowHelp()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName name = executingAssembly.GetName();
            string copyright = ((AssemblyCopyrightAttribute)executingAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            string banner = "\r\n======================================================\r\n   ********************************\r\n  *      {0}, version {1}.{2}       *\r\n  *  {3}  *\r\n   ********************************\r\n  Для запуска приложения используется командная\r\n строка следующего вида:\r\n     {0} key1 [key2] [key3] ... ,\r\n где:\r\n   key1 - ключ, который может иметь следующие значения:\r\n      /h (-h, /?,\r\n      /help, --help) - вызов справки;\r\n      unpack         - распаковка образа;\r\n      pack           - сборка образа;\r\n   key2  - имя файла образа для разборки или папки с\r\n           файлами образа для сборки;      \r\n   key3  - папка выгрузки файлов при разборке или имя\r\n           готового образа при сборке.\r\n=======================================================";
            Console.WriteLine(string.Format(banner, name.Name, name.Version.Major, name.Version.Minor, copyright));
            Console.WriteLine("");
            Console.WriteLine(" Press any key...");
            // Waits for input so the help stays visible before the process ends.
            Console.Read();
        }

        private static void _Execute(CommandLineArgs args)
        {
            // Uses the input file, falling back to the output file name when the input is empty.
            // Only this one path is checked for existence.
            string fileName = string.IsNullOrEmpty(args.InputFileName) ? (string.IsNullOrEmpty(args.OutputFileName) ? null : args.OutputFileName) : args.InputFileName;
            if (File.Exists(fileName))
            {
                // Path.Combine with one part returns that part. It is computed for every mode but
                // used only by unpack.
                string _dir = Path.Combine(args.OutputPath);
                switch (args.Mode)
                {
                    case ModeTool.help:
                        _ShowHelp();
                        break;
                    case ModeTool.pack:
                        Console.WriteLine(" Pack FB-file.");
                        _PackImages(args);
                        break;
                    case ModeTool.unpack:
                        _UnpackImage(args, _dir);
                        break;
                }
            }
            else
                throw new Exception(string.Format(" E: File {0} not found.", Path.GetFileName(args.InputFileName)));
        }

        /// <summary>
        /// The output goes into a folder named after the output file, minus its extension, under
        /// OutputPath. For example, "out/img.fb" is written as "out/img/img.fb". The folder is
        /// created when missing.
        /// </summary>
        private static void _PackImages(CommandLineArgs args)
        {
            if (File.Exists(args.InputFileName))
            {
                using (var fileStream = new FileStream(args.InputFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    string outputDir = Path.Combine(args.OutputPath, Path.GetFileNameWithoutExtension(args.OutputFileName));
                    if (!Directory.Exists(outputDir))
                        Directory.CreateDirectory(outputDir);
                    // An optional description is looked for at InputPath/cfg/<last folder
                    // name>.cfg. For example, InputPath "data/sys" gives "data/sys/cfg/sys.cfg".
                    if (File.Exists(Path.Combine(args.InputPath, "cfg", Path.GetFileName(args.InputPath) + ".cfg")))
                    {
                        using (var file = new FileStream(Path.Combine(args.InputPath, "cfg", Path.GetFileName(args.InputPath) + ".cfg"), FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            _currentInfo = InfoFile.FromStream(new BinaryReader(file));
                        }
                    }
                    using (var outputStream = new FileStream(Path.Combine(outputDir, Path.GetFileName(args.OutputFileName)), FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(outputStream))
                            _currentAppImage.ToStream(binaryWriter, fileStream, Path.GetFileNameWithoutExtension(args.OutputFileName));
                    }
                }
            }
            else
                throw new Exception(string.Format(" E: File {0} not found.", args.InputFileName));
        }

        private static void _UnpackImage(CommandLineArgs args, string _dir)
        {
            using (var fileStream = new FileStream(args.InputFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                string fileName = Path.GetFileName(args.InputFileName);
                // Null here means the outer magic did not match.
                _currentAppImage = FbImageFile.FromStream(new BinaryReader(fileStream));
                if (_currentAppImage != null)
                {
                    using (var outputStream = new FileStream(Path.Combine(_dir, fileName), FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // Jumps to the payload start that SecImgFile recorded, then copies the
                        // size stored in the first header. A stored size of zero makes CopyData
                        // throw.
                        fileStream.Position = _currentAppImage.FileImage.OffsetRawImage;
                        fileStream.CopyData(outputStream, _currentAppImage.FbImageHeader.FbHeader0.ImgSize);
                    }
                    Console.WriteLine(string.Format(" - FB-file {0} unpacked.", Path.GetFileName(args.InputFileName)));
                }
                else
                    throw new Exception(string.Format(" E: File {0} is not Fb.", Path.GetFileName(fileName)));
            }
        }
    }
}
