using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Cryptography;
namespace Common
{
    /// <summary>
    /// Header info in a .mrds-package file
    /// </summary>
    public class MRDSHeader
    {
        /// <summary>
        /// A string defining the version of the .mrds file
        /// </summary>
        public string FormatVersion
        {
            set;
            get;
        }

        /// <summary>
        /// A GUID used to defining the unique id for this package
        /// </summary>
        public string PackageGUID
        {
            set;
            get;
        }

        /// <summary>
        /// Type of the package
        /// </summary>
        public string PackageType
        {
            set;
            get;
        }

        /// <summary>
        /// Name the auto-running target file of this package
        /// </summary>
        public string AutoRunningTarget
        {
            set;
            get;
        }

        /// <summary>
        /// Manufacturer of this package
        /// </summary>
        public string Manufacturer
        {
            set;
            get;
        }

        /// <summary>
        /// Website of the manufacturer
        /// </summary>
        public string ManufacturerUrl
        {
            set;
            get;
        }

        /// <summary>
        /// Defines whether Serial Number is need by MRDSLauncher for this package
        /// </summary>
        public bool IsSerialNumberNeeded
        {
            // Public get and set accessors are required so XmlSerializer can write and read every
            // header field.
            set;
            get;
        }

        /// <summary>
        /// Defines whether a Second Key is need by MRDSLauncher for this package
        /// </summary>
        public bool IsSecondKeyNeeded
        {
            set;
            get;
        }

        /// <summary>
        /// If Serial Number is needed, the URL to request a new number from the server by MRDSLauncher
        /// </summary>
        public string SerialNumberRequestUrl
        {
            set;
            get;
        }

        /// <summary>
        /// A command to post-process the file inside the target folder
        /// </summary>
        public string PostEventCommand
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Storing the embedded additional file list
    /// </summary>
    public class AddtionalFileHeader
    {
        /// <summary>
        /// A list to store the info for embedded additional files
        /// </summary>
        public List<EmbeddedFile> AdditionsList = new List<EmbeddedFile>();
    }

    /// <summary>
    /// Information for embedded additional file
    /// </summary>
    public class EmbeddedFile
    {
        /// <summary>
        /// The file name for the target
        /// </summary>
        public string TargetName
        {
            set;
            get;
        }

        /// <summary>
        /// The path the file to be  placed in
        /// </summary>
        public string TargetPath
        {
            set;
            get;
        }

        /// <summary>
        /// Creation time of this file
        /// </summary>
        public DateTime CreationTime
        {
            set;
            get;
        }

        /// <summary>
        /// Last time this file was written
        /// </summary>
        public DateTime LastWriteTime
        {
            set;
            get;
        }

        /// <summary>
        /// Last time this file was accessed
        /// </summary>
        public DateTime LastAccessTime
        {
            set;
            get;
        }

        /// <summary>
        /// The start byte position of this file in the whole data list
        /// </summary>
        public int StartPosition
        {
            // Offsets and lengths are int, so embedded data is limited to 2,147,483,647 bytes.
            set;
            get;
        }

        /// <summary>
        /// The byte length of this file
        /// </summary>
        public int TargetSize
        {
            set;
            get;
        }

        /// <summary>
        /// Embedded mode 
        /// </summary>
        public string EmbeddedMode
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Helper class for serialization and decryption.
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// Serialize an object to a XML
        /// </summary>
        /// <param name="Obj">The given object</param>
        /// <param name="ObjType">Type for this object</param>
        /// <returns>Serialized XML</returns>
        public static string ToXml(object Obj, Type ObjType)
        {
            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(ObjType);
            MemoryStream ms = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark, so the returned string does not begin
            // with U+FEFF and can be passed straight back to FromXml.
            XmlTextWriter XmlWriter = new XmlTextWriter(ms, new UTF8Encoding(false));
            serializer.Serialize(XmlWriter, Obj);
            string Xml = Encoding.UTF8.GetString(ms.ToArray());
            return Xml;
        }

        /// <summary>
        /// Deserializie an object from a XML
        /// </summary>
        /// <param name="Xml">The given XML</param>
        /// <param name="ObjType">Type for the output object</param>
        /// <returns>The desired object</returns>
        public static object FromXml(string Xml, Type ObjType)
        {
            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(ObjType);
            StringReader SReader = new StringReader(Xml);
            XmlTextReader XmlReader = new XmlTextReader(SReader);
            // Any input containing a DOCTYPE throws, and with no resolver no external resource is
            // fetched. Unlike Encode and Decode, exceptions here reach the caller.
            XmlReader.DtdProcessing = DtdProcessing.Prohibit;
            XmlReader.XmlResolver = null;
            object obj = serializer.Deserialize(XmlReader);
            XmlReader.Close();
            SReader.Close();
            return obj;
        }

        /// <summary>
        /// Encrypt a byte array
        /// </summary>
        /// <param name="inputData">The original byte array</param>
        /// <param name="serialNumber">Serial number used in encryption</param>
        /// <param name="secondKey">Second key used in encryption</param>
        /// <returns>The desired output</returns>
        public static byte[] Encode(byte[] inputData, string serialNumber, string secondKey)
        {
            try
            {
                byte[] ySalt;
                if (string.IsNullOrEmpty(serialNumber) == true)
                {
                    // A null or empty serial number falls back to this fixed string. Decode uses
                    // the same fallback, so data encoded without a serial number decodes only when
                    // Decode is also given none.
                    ySalt = Encoding.ASCII.GetBytes("DEFAULT_KEY_PLACEHOLDER");
                }
                else
                {
                    // Encoding.ASCII turns every non-ASCII character into '?', so serial numbers
                    // that differ only in such characters derive the same key.
                    ySalt = Encoding.ASCII.GetBytes(serialNumber);
                }
                byte[] ySalt2;
                if (string.IsNullOrEmpty(secondKey) == true)
                {
                    ySalt2 = Encoding.ASCII.GetBytes("DEFAULT_SALT_PLACEHOLDER");
                }
                else
                {
                    ySalt2 = Encoding.ASCII.GetBytes(secondKey);
                }

                // Key and IV are taken from one PasswordDeriveBytes instance in sequence: the
                // first 32 bytes become the key and the next 16 the IV. Decode must request the
                // same sizes in the same order, or it derives a different key and IV and cannot
                // recover the data.
                PasswordDeriveBytes pderiv = new PasswordDeriveBytes(ySalt, ySalt2);

                MemoryStream ms = new MemoryStream();
                Rijndael cAlg = Rijndael.Create();
                cAlg.Key = pderiv.GetBytes(32);
                // Rijndael's default block size is 128 bits, so the IV must be exactly 16 bytes;
                // the 32-byte key selects 256-bit keys.
                cAlg.IV = pderiv.GetBytes(16);
                CryptoStream cs = new CryptoStream(ms, cAlg.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputData, 0, inputData.Length);
                // Close writes the final padded block. With the default PKCS7 padding the output
                // is rounded up to the next multiple of 16 bytes, always adding at least one byte:
                // 20 bytes give 32, and 16 bytes also give 32.
                cs.Close();
                byte[] encryptedData = ms.ToArray();
                return encryptedData;
            }
            catch
            {
                // Every failure, such as null input or bad key material, comes back as null rather
                // than an exception, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Decrypt a byte array
        /// </summary>
        /// <param name="codedData">The encrypted byte array</param>
        /// <param name="serialNumber">Serial number used in decryption</param>
        /// <param name="secondKey">Second key used in decryption</param>
        /// <returns>The desired output</returns>
        public static byte[] Decode(byte[] codedData, string serialNumber, string secondKey)
        {
            try
            {
                byte[] ySalt;
                if (string.IsNullOrEmpty(serialNumber) == true)
                {
                    ySalt = Encoding.ASCII.GetBytes("DEFAULT_KEY_PLACEHOLDER");
                }
                else
                {
                    ySalt = Encoding.ASCII.GetBytes(serialNumber);
                }
                byte[] ySalt2;
                if (string.IsNullOrEmpty(secondKey) == true)
                {
                    ySalt2 = Encoding.ASCII.GetBytes("DEFAULT_SALT_PLACEHOLDER");
                }
                else
                {
                    ySalt2 = Encoding.ASCII.GetBytes(secondKey);
                }

                PasswordDeriveBytes pderiv = new PasswordDeriveBytes(ySalt, ySalt2);

                MemoryStream ms = new MemoryStream();
                Rijndael cAlg = Rijndael.Create();
                cAlg.Key = pderiv.GetBytes(32);
                cAlg.IV = pderiv.GetBytes(16);
                CryptoStream cs = new CryptoStream(ms, cAlg.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(codedData, 0, codedData.Length);
                // A wrong serial number or second key, or input whose length is not a multiple of
                // 16, usually fails here on the padding check and ends up as a null return.
                cs.Close();
                byte[] plainData = ms.ToArray();
                return plainData;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Helper class for manipulating registry
    /// </summary>
    public static class RegistryHelper
    {
        private static string _keyStr = @"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders";
        private static string _MRDSExpressStr = @"\Microsoft Robotics Dev Studio 2008 Express\";
        /// <summary>
        /// The trailing backslash keeps the two markers apart. The Express marker extends this name
        /// before its final backslash, so neither marker matches the other's folders.
        /// </summary>
        private static string _MRDSStr = @"\Microsoft Robotics Dev Studio 2008\";

        /// <summary>
        /// Get MRDS root directory from the registry.
        /// </summary>
        /// <returns>MRDS root directory.</returns>
        public static string GetMRDSRootDirectory()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(_keyStr);
            if (registryKey != null)
            {
                string[] dirStrArray = registryKey.GetValueNames();
                string mrdsDirStr = "";
                int endIdx;
                foreach (string dirStr in dirStrArray)
                {
                    // Value names here are full installer folder paths. The first name containing
                    // the marker wins, and the prefix is kept up to and including the marker's
                    // trailing backslash. For example, "C:\A" + _MRDSStr + "bin\" gives "C:\A" +
                    // _MRDSStr.
                    if (dirStr.Contains(_MRDSStr))
                    {
                        endIdx = dirStr.IndexOf(_MRDSStr) + _MRDSStr.Length;
                        mrdsDirStr = dirStr.Substring(0, endIdx);
                        break;
                    }
                }
                // With no matching name the prefix stays empty, and the files are looked for under
                // bin relative to the current directory.
                if (CheckCodeFilesinDirectory(mrdsDirStr))
                {
                    return mrdsDirStr;
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Get MRDSExpress root directory from the registry.
        /// </summary>
        /// <returns>MRDSExpress root directory.</returns>
        public static string GetMRDSExpressRootDirectory()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(_keyStr);
            if (registryKey != null)
            {
                string[] dirStrArray = registryKey.GetValueNames();
                string mrdsDirStr = "";
                int endIdx;
                foreach (string dirStr in dirStrArray)
                {
                    if (dirStr.Contains(_MRDSExpressStr))
                    {
                        endIdx = dirStr.IndexOf(_MRDSExpressStr) + _MRDSExpressStr.Length;
                        mrdsDirStr = dirStr.Substring(0, endIdx);
                        break;
                    }
                }
                if (CheckCodeFilesinDirectory(mrdsDirStr))
                {
                    return mrdsDirStr;
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Simple check if the bin directory exists and contains MRDS code files.
        /// </summary>
        /// <param name="initialDirectory">directory wanted to be checked.</param>
        /// <returns>true if saying yes.</returns>
        private static bool CheckCodeFilesinDirectory(string initialDirectory)
        {
            // All six files must be present. initialDirectory must end with a backslash, because
            // "bin\" is appended directly to it.
            bool codeFilesFound = true;
            if (File.Exists(initialDirectory + @"bin\DssHost.exe") == false)
            {
                codeFilesFound = false;
            }
            if (File.Exists(initialDirectory + @"bin\DssNewService.exe") == false)
            {
                codeFilesFound = false;
            }
            if (File.Exists(initialDirectory + @"bin\RoboticsCommon.dll") == false)
            {
                codeFilesFound = false;
            }
            if (File.Exists(initialDirectory + @"bin\SimulationCommon.dll") == false)
            {
                codeFilesFound = false;
            }
            if (File.Exists(initialDirectory + @"bin\SimulationEngine.dll") == false)
            {
                codeFilesFound = false;
            }
            if (File.Exists(initialDirectory + @"bin\VPL.exe") == false)
            {
                codeFilesFound = false;
            }
            return codeFilesFound;
        }

        /// <summary>
        /// Get the currently-running MRDSLauncher version from registry
        /// </summary>
        /// <returns>The version info</returns>
        public static string GetCurrentLauncherVersion()
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncher";
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(loaderKeyStr);
            if (loaderRegistryKey != null)
            {
                // Returns null when the key exists but the value does not. A value that is not a
                // string throws InvalidCastException. string.Empty is returned only when the key
                // itself is missing.
                return (string)loaderRegistryKey.GetValue("CurrentLauncherVersion");
            }
            return string.Empty;
        }

        /// <summary>
        /// Get default MRDSRootPath from registry.
        /// </summary>
        /// <returns>the default MRDSRootPath.</returns>
        public static string GetDefaultMRDSRootDirectory()
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncher";
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(loaderKeyStr);
            if (loaderRegistryKey != null)
            {
                // Same result rules as GetCurrentLauncherVersion: null if the value is absent,
                // string.Empty only if the key is missing.
                return (string)loaderRegistryKey.GetValue("DefaultMRDSRootDirectory");
            }
            return string.Empty;
        }

        /// <summary>
        /// Write a path string into the registry under the Score of MRDSLauncher Key.
        /// </summary>
        /// <param name="defaultPathStr">The path string wanted to be writen into the registry.</param>
        /// <returns>true if say yes.</returns>
        public static bool WriteDefaultMRDSRootDirectory(string defaultPathStr)
        {
            string launcherKeyStr = @"SOFTWARE\\MRDSAutoLauncher";
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(launcherKeyStr, true);
            if (loaderRegistryKey != null)
            {
                // SetValue throws ArgumentNullException for a null path, so callers must not pass
                // null.
                loaderRegistryKey.SetValue("DefaultMRDSRootDirectory", defaultPathStr);
                return true;
            }
            else
            {
                // The key did not exist, so it is created under the current user before the value
                // is written.
                RegistryKey newLoaderRegistryKey = Registry.CurrentUser.CreateSubKey(launcherKeyStr);
                if (newLoaderRegistryKey != null)
                {
                    newLoaderRegistryKey.SetValue("DefaultMRDSRootDirectory", defaultPathStr);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the current manufacturer info from registry
        /// </summary>
        /// <returns>[0] Manufacturer; [1] URL</returns>
        public static string[] GetManufacturerInfo()
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncher";
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(loaderKeyStr);
            // The array always has two entries. When the key exists but a value is missing, that
            // entry is null rather than empty.
            string[] infoArray = new string[2];
            if (loaderRegistryKey != null)
            {
                infoArray[0] = (string)loaderRegistryKey.GetValue("Manufacturer");
                infoArray[1] = (string)loaderRegistryKey.GetValue("SiteURL");
            }
            else
            {
                infoArray[0] = string.Empty;
                infoArray[1] = string.Empty;
            }
            return infoArray;
        }

        /// <summary>
        /// Store the manufacturer info into the registry
        /// </summary>
        /// <param name="Manufacturer">Manufacturer</param>
        /// <param name="SiteURL">URL</param>
        /// <returns>true if successful, otherwise false</returns>
        public static bool StoreManufacturerInfo(string Manufacturer,string SiteURL)
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncher";
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(loaderKeyStr, true);
            if (loaderRegistryKey != null)
            {
                loaderRegistryKey.SetValue("Manufacturer", Manufacturer);
                loaderRegistryKey.SetValue("SiteURL", SiteURL);
                return true;
            }
            else
            {
                RegistryKey newLoaderRegistryKey = Registry.CurrentUser.CreateSubKey(loaderKeyStr);
                if (newLoaderRegistryKey != null)
                {
                    newLoaderRegistryKey.SetValue("Manufacturer", Manufacturer);
                    newLoaderRegistryKey.SetValue("SiteURL", SiteURL);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Store serial number in the registry
        /// </summary>
        /// <param name="PackGUID">The GUID to identify the package</param>
        /// <param name="sn">The serial number</param>
        /// <param name="secondKey">The second key</param>
        /// <returns>true if successful</returns>
        public static bool StoreSerialNumber(string PackGUID, string sn, string secondKey)
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncherKey\\" + PackGUID;
            // CreateSubKey also opens an existing key, so a repeated call for the same package
            // overwrites SN and SecondKey. A null sn or secondKey makes SetValue throw.
            RegistryKey newLoaderRegistryKey = Registry.CurrentUser.CreateSubKey(loaderKeyStr);
            if (newLoaderRegistryKey != null)
            {
                newLoaderRegistryKey.SetValue("SN", sn);
                newLoaderRegistryKey.SetValue("SecondKey", secondKey);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Store copyright check status
        /// </summary>
        /// <param name="PackGUID">The GUID to identify the package</param>
        /// <returns>true if successful, otherwise false.</returns>
        public static bool StoreCopyrightCheck(string PackGUID)
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncherKey\\" + PackGUID;
            // Writes into the same per-package key as StoreSerialNumber, so both records sit under
            // one GUID subkey.
            RegistryKey newRegistryKey = Registry.CurrentUser.CreateSubKey(loaderKeyStr);
            if (newRegistryKey != null)
            {
                newRegistryKey.SetValue("Copyright", "Checked");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Query the registry by a given PackGUID
        /// </summary>
        /// <param name="PackGUID">The PackGUID wanted</param>
        /// <returns>the found report, or null</returns>
        public static RegistryKey QueryFromPackGUID(string PackGUID)
        {
            string loaderKeyStr = @"SOFTWARE\\MRDSAutoLauncherKey\\" + PackGUID;
            // Opened read-only. Returns null when the package has never been stored. The caller
            // owns the returned key and should close it.
            RegistryKey loaderRegistryKey = Registry.CurrentUser.OpenSubKey(loaderKeyStr);
            return loaderRegistryKey;
        }
    }
}
