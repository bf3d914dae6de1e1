/*
 * Turns the raw argument array into one object that holds a mode and the input and output names
 * and folders. FromListArgs picks the mode from the first argument and hands the rest to a pack or
 * unpack setter, which fill the fields that Program reads later. An unknown first key yields null
 * rather than throwing, while the pack setter throws when fewer than three arguments are given.
 */
using System;
using System.IO;

namespace FbFile
{
    internal sealed class CommandLineArgs
    {
        internal string InputFileName;
        internal string InputPath;
        internal string OutputFileName;
        internal string OutputPath;
        internal ModeTool Mode;

        internal CommandLineArgs()
        {
        }

        /// <summary>
        /// Expects at least one element, since args[0] is read without a length check. Program
        /// checks this before calling.
        /// </summary>
        internal static CommandLineArgs FromListArgs(string[] args)
        {
            var parsedArgs = new CommandLineArgs();
            // Only the text before the first colon is matched, so "pack:anything" still selects
            // pack.
            string[] keyParts = args[0].Split(':', 2);
            switch (keyParts[0])
            {
                case "-h":
                case "--help":
                case "/?":
                case "/h":
                case "/help":
                    // Help takes no further arguments; any that follow are ignored.
                    parsedArgs.Mode = ModeTool.help;
                    break;
                case "pack":
                    _SetParamPack(parsedArgs, args);
                    parsedArgs.Mode = ModeTool.pack;
                    break;
                case "unpack":
                    _SetParam_Unpack(parsedArgs, args);
                    parsedArgs.Mode = ModeTool.unpack;
                    break;
                default:
                    return null;
            }
            return parsedArgs;
        }

        /// <summary>
        /// Pack needs three arguments: the key, the input file and the output file. Each folder
        /// field is the directory part of its own path.
        /// </summary>
        private static void _SetParamPack(CommandLineArgs args, string[] str)
        {
            if (str.Length > 1)
            {
                args.InputFileName = string.IsNullOrEmpty(str[1]) ? null : str[1];
                args.InputPath = Path.GetDirectoryName(str[1]);
                if (str.Length > 2)
                {
                    args.OutputFileName = string.IsNullOrEmpty(str[2]) ? null : str[2];
                    args.OutputPath = Path.GetDirectoryName(str[2]);
                }
                else
                    throw new Exception(" E: Not enough parameter.");
            }
            else
                throw new Exception(" E: Not enough parameter.");
        }

        /// <summary>
        /// The output folder falls back to the input file's folder when the third argument is
        /// absent or empty. For example, "unpack C:\img\a.fb" gives OutputPath "C:\img".
        /// </summary>
        private static void _SetParam_Unpack(CommandLineArgs args, string[] str)
        {
            args.InputFileName = string.IsNullOrEmpty(str[1]) ? null : str[1];
            if (str.Length > 2)
                args.OutputPath = string.IsNullOrEmpty(str[2]) ? Path.GetDirectoryName(args.InputFileName) : str[2];
            else
                args.OutputPath = Path.GetDirectoryName(args.InputFileName);
        }
    }
}
