/*
 * Builds a .mrds package from command-line pairs of a source file and a target path. It fills a
 * package header with fixed values and a fresh GUID, and builds a file list whose entries point
 * into one growing byte buffer. Both headers are turned into UTF-8 XML and encoded with an empty
 * serial number and second key. Three block lengths are written, then the header, the list and the
 * file bytes. Bad argument counts print a usage line and return 1; otherwise 0 is returned.
 */
using System;
using System.IO;
using System.Text;
using Common;

namespace MakePackage
{
    /// <summary>
    /// Example of the Common library: writes a "DeployOnly (Without AutoRunning)" .mrds package
    /// that MRDS Auto Launcher opens, in the layout that LauncherForm.Unpack reads.
    /// Usage: MakePackage OUT.mrds FILE TARGET\PATH [FILE TARGET\PATH ...]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The output name plus at least one FILE/TARGET pair makes the count odd and at least
            // 3; for example 5 arguments give two files, while 4 leave a file without a target and
            // are refused.
            if (args.Length < 3 || args.Length % 2 == 0)
            {
                Console.Error.WriteLine(@"Usage: MakePackage OUT.mrds FILE TARGET\PATH [FILE TARGET\PATH ...]");
                return 1;
            }

            MRDSHeader mrdsHeader = new MRDSHeader();
            mrdsHeader.FormatVersion = "1.0";
            mrdsHeader.PackageGUID = Guid.NewGuid().ToString();
            mrdsHeader.PackageType = "DeployOnly (Without AutoRunning)";
            mrdsHeader.AutoRunningTarget = string.Empty;
            mrdsHeader.Manufacturer = "MRDS Auto Launcher";
            mrdsHeader.ManufacturerUrl = "http://www.brataro.net";
            mrdsHeader.SerialNumberRequestUrl = string.Empty;
            mrdsHeader.PostEventCommand = string.Empty;

            //--- file list and the files' bytes, in list order
            AddtionalFileHeader targetHeader = new AddtionalFileHeader();
            MemoryStream fileData = new MemoryStream();
            // The loop steps two at a time from index 1, so args[i] is a source file and args[i +
            // 1] its target path inside the MRDS root.
            for (int i = 1; i < args.Length; i += 2)
            {
                byte[] fileByte = File.ReadAllBytes(args[i]);
                EmbeddedFile efile = new EmbeddedFile();
                efile.TargetName = Path.GetFileName(args[i]);
                efile.TargetPath = args[i + 1];
                efile.CreationTime = File.GetCreationTime(args[i]);
                efile.LastWriteTime = File.GetLastWriteTime(args[i]);
                efile.LastAccessTime = File.GetLastAccessTime(args[i]);
                // The offset is read before this file's bytes are appended, so with files of 3 and
                // 5 bytes the entries get StartPosition 0 and 3.
                efile.StartPosition = (int)fileData.Length;
                efile.TargetSize = fileByte.Length;
                efile.EmbeddedMode = string.Empty;
                targetHeader.AdditionsList.Add(efile);
                fileData.Write(fileByte, 0, fileByte.Length);
            }

            // The header and the file list go through the same Encode with an empty serial number
            // and second key.
            byte[] encodedHeader = SerializeHelper.Encode(Encoding.UTF8.GetBytes(SerializeHelper.ToXml(mrdsHeader, typeof(MRDSHeader))), string.Empty, string.Empty);
            byte[] encodedFileList = SerializeHelper.Encode(Encoding.UTF8.GetBytes(SerializeHelper.ToXml(targetHeader, typeof(AddtionalFileHeader))), string.Empty, string.Empty);

            using (BinaryWriter binWriter = new BinaryWriter(File.Create(args[0])))
            {
                // BinaryWriter writes each int as 4 bytes; the raw file data gets no length of its
                // own because it runs to the end of the package.
                binWriter.Write(encodedHeader.Length);
                // With a zero-length block here, a reader finds the file list directly after the
                // header.
                binWriter.Write(0); //--- no copyright
                binWriter.Write(encodedFileList.Length);
                binWriter.Write(encodedHeader);
                binWriter.Write(encodedFileList);
                binWriter.Write(fileData.ToArray());
            }
            return 0;
        }
    }
}
