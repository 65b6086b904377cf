/*
 * Provides the shared pieces of the launcher tools: plain data classes for a package header and
 * its embedded files, XML conversion for such objects, password-based Rijndael encryption of byte
 * arrays, and Windows registry access. SerializeHelper turns an object into UTF-8 XML text and
 * back. Encode and Decode derive the key and IV in the same way from a serial number and a second
 * key, so data encoded with one pair decodes only with that same pair. RegistryHelper finds two
 * installation roots in the machine-wide installer folder list, and keeps launcher settings and
 * per-package serial data under the current user's hive.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Security.Cryptography;

using System.Xml;
using System.Xml.Serialization;

using Microsoft.Win32;

namespace Common
{
    /// <summary>
    /// Record made only of public get/set auto-properties, so XmlSerializer can write and read each
    /// member as an element.
    /// </summary>
    public class MRDSHeader
    {
        public string FormatVersion
        {
            get;
            set;
        }

        public string PackageGUID
        {
            get;
            set;
        }

        public string PackageType
        {
            get;
            set;
        }

        public string AutoRunningTarget
        {
            get;
            set;
        }

        public string Manufacturer
        {
            get;
            set;
        }

        public string ManufacturerUrl
        {
            get;
            set;
        }

        public bool IsSerialNumberNeeded
        {
            get;
            set;
        }

        public bool IsSecondKeyNeeded
        {
            get;
            set;
        }

        public string SerialNumberRequestUrl
        {
            get;
            set;
        }

        public string PostEventCommand
        {
            get;
            set;
        }

    }

    public class AddtionalFileHeader
    {
        /// <summary>
        /// Starts as an empty list rather than null, so a new header can be filled without a null
        /// check.
        /// </summary>
        public List<EmbeddedFile> AdditionsList = new List<EmbeddedFile>();
    }

    public class EmbeddedFile
    {
        public string TargetName
        {
            get;
            set;
        }

        public string TargetPath
        {
            get;
            set;
        }

        public DateTime CreationTime
        {
            get;
            set;
        }

        public DateTime LastWriteTime
        {
            get;
            set;
        }

        public DateTime LastAccessTime
        {
            get;
            set;
        }

        /// <summary>
        /// StartPosition and TargetSize are int, so neither can hold a value above 2,147,483,647.
        /// </summary>
        public int StartPosition
        {
            get;
            set;
        }

        public int TargetSize
        {
            get;
            set;
        }

        public string EmbeddedMode
        {
            get;
            set;
        }
    }

    public static class SerializeHelper
    {
        /// <summary>
        /// Serializes Obj as ObjType into an in-memory stream and decodes it back to a string;
        /// ObjType must be a type XmlSerializer can handle, or the constructor throws.
        /// </summary>
        public static string ToXml(object Obj, Type ObjType)
        {
            XmlSerializer ser = new XmlSerializer(ObjType);
            MemoryStream memStream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark, so the returned string doesn't begin
            // with U+FEFF.
            XmlTextWriter xmlWriter = new XmlTextWriter(memStream, new UTF8Encoding(false));
            ser.Serialize(xmlWriter, Obj);
            // GetBuffer returns the whole backing array, which is usually longer than the data
            // written, so only the first Length bytes are decoded.
            string xml = Encoding.UTF8.GetString(memStream.GetBuffer(), 0, (int)memStream.Length);
            return xml;
        }

        /// <summary>
        /// Reads Xml into a new ObjType instance; the caller casts the returned object to that
        /// type.
        /// </summary>
        public static object FromXml(string Xml, Type ObjType)
        {
            XmlSerializer ser = new XmlSerializer(ObjType);
            StringReader stringReader = new StringReader(Xml);
            XmlTextReader xmlReader = new XmlTextReader(stringReader);
            // With DTDs prohibited, any DOCTYPE in the input makes Deserialize throw, and the null
            // resolver stops the reader from loading external resources.
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;
            xmlReader.XmlResolver = null;

            object obj = ser.Deserialize(xmlReader);
            xmlReader.Close();
            stringReader.Close();
            return obj;
        }

        // 加密方法
        public static byte[] Encode(byte[] inputData, string serialNumber, string secondKey)
        {
            // Encrypts inputData with Rijndael, using serialNumber as the password and secondKey
            // as the salt; any exception, including one from a null inputData, makes the method
            // return null instead of throwing.
            try
            {
                byte[] keyBytes;
                byte[] vectorBytes;

                // A null or empty serial number falls back to a fixed built-in password, so data
                // encoded without a serial can be decoded by also passing none.
                if (string.IsNullOrEmpty(serialNumber))
                {
                    keyBytes = Encoding.ASCII.GetBytes("DEFAULT_KEY_PLACEHOLDER");
                }
                else
                {
                    // ASCII turns every non-ASCII character into '?', so serial numbers that
                    // differ only in such characters, such as 'AB1é' and 'AB1ü', derive the same
                    // key.
                    keyBytes = Encoding.ASCII.GetBytes(serialNumber);
                }

                // The second key falls back in the same way, to its own fixed built-in salt.
                if (string.IsNullOrEmpty(secondKey))
                {
                    vectorBytes = Encoding.ASCII.GetBytes("DEFAULT_SALT_PLACEHOLDER");
                }
                else
                {
                    vectorBytes = Encoding.ASCII.GetBytes(secondKey);
                }

                // PasswordDeriveBytes yields a deterministic byte sequence from the password and
                // salt, and Decode repeats this exact construction, so both sides must use the
                // same two strings.
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(keyBytes, vectorBytes);

                MemoryStream ms = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                // Key and IV come from two consecutive GetBytes calls on the same generator: 32
                // bytes give a 256-bit key, then 16 bytes give the IV for Rijndael's default
                // 128-bit block. Changing the sizes or the order of these calls here without
                // making the same change in Decode breaks decryption.
                alg.Key = pdb.GetBytes(32);
                alg.IV = pdb.GetBytes(16);

                CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputData, 0, inputData.Length);
                // Closing writes the final padded block. With the default PKCS7 padding, the
                // output is the input rounded up to the next multiple of 16, with a whole extra
                // block when the input is already aligned: 20 bytes become 32, and 16 bytes become
                // 32.
                cs.Close();

                // ToArray still works after the CryptoStream has closed ms, so the ciphertext can
                // be read here.
                byte[] encryptedData = ms.ToArray();

                return encryptedData;
            }
            catch
            {
                return null;
            }
        }

        // 解密方法
        public static byte[] Decode(byte[] codedData, string serialNumber, string secondKey)
        {
            // Reverses Encode by building the same key and IV from the same two strings, with the
            // same fallbacks, and running the decryptor; it returns null on any exception.
            try
            {
                byte[] keyBytes;
                byte[] vectorBytes;

                if (string.IsNullOrEmpty(serialNumber))
                {
                    keyBytes = Encoding.ASCII.GetBytes("DEFAULT_KEY_PLACEHOLDER");
                }
                else
                {
                    keyBytes = Encoding.ASCII.GetBytes(serialNumber);
                }

                if (string.IsNullOrEmpty(secondKey))
                {
                    vectorBytes = Encoding.ASCII.GetBytes("DEFAULT_SALT_PLACEHOLDER");
                }
                else
                {
                    vectorBytes = Encoding.ASCII.GetBytes(secondKey);
                }

                PasswordDeriveBytes pdb = new PasswordDeriveBytes(keyBytes, vectorBytes);

                MemoryStream ms = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                // These must match Encode's calls exactly (32 bytes, then 16), or the derived key
                // and IV differ.
                alg.Key = pdb.GetBytes(32);
                alg.IV = pdb.GetBytes(16);

                CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(codedData, 0, codedData.Length);
                // Closing decrypts the last block and checks its padding. A wrong serial number or
                // second key usually fails this check and lands in the catch, though that is not
                // guaranteed.
                cs.Close();

                byte[] decryptedData = ms.ToArray();

                return decryptedData;
            }
            catch
            {
                // Callers can't tell a wrong key from corrupt or null input, since every failure
                // becomes null.
                return null;
            }
        }
    }

    public static class RegistryHelper
    {
        /// <summary>
        /// Value names under this HKLM key are read as folder paths by the two root lookups.
        /// </summary>
        static string _keyStr = "SOFTWARE\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\Installer\\\\Folders";
        /// <summary>
        /// Each marker ends with a backslash. Because the Express marker has ' Express' before that
        /// backslash, _MRDSStr does not match inside the Express marker.
        /// </summary>
        static string _MRDSExpressStr = "\\Microsoft Robotics Dev Studio 2008 Express\\";
        static string _MRDSStr = "\\Microsoft Robotics Dev Studio 2008\\";

        /// <summary>
        /// Get MRDS root directory by reading registers
        /// default MRDS('Microsoft Robotics Developer Studio 2008') should be installed in C:\Program Files
        /// </summary>
        /// <returns>MRDS root directory path string, if not reading MRDS root directory return 'string.Empty'</returns>
        public static string GetMRDSRootDirectory()
        {
            // query registry key 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders'
            RegistryKey keyH = Registry.LocalMachine.OpenSubKey(_keyStr);

            // Returns string.Empty when the key is missing or when no matching folder holds all
            // the required files.
            if (keyH != null)
            {
                string[] valueNames = keyH.GetValueNames();

                string initialAppDirectory = "";
                // Takes the first value name that contains the marker and cuts it just after the
                // marker, so deeper subfolders are dropped and the result ends with a backslash;
                // for example, C:\P<marker>bin\ gives C:\P<marker>. Enumeration order decides
                // which path wins if several match.
                foreach (string valueName in valueNames)
                {
                    if (valueName.Contains(_MRDSStr))
                    {
                        int endIdx = valueName.IndexOf(_MRDSStr) + _MRDSStr.Length;
                        initialAppDirectory = valueName.Substring(0, endIdx);
                        break;
                    }
                }

                // If nothing matched, initialAppDirectory stays empty and the check looks for
                // bin\... relative to the current directory; either way the method then returns
                // string.Empty.
                if (CheckCodeFilesinDirectory(initialAppDirectory))
                {
                    return initialAppDirectory;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetMRDSRootDirectory but with _MRDSExpressStr; returns that root with a
        /// trailing backslash, or string.Empty.
        /// </summary>
        public static string GetMRDSExpressRootDirectory()
        {
            // query registry key 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders'
            RegistryKey keyH = Registry.LocalMachine.OpenSubKey(_keyStr);

            if (keyH != null)
            {
                string[] valueNames = keyH.GetValueNames();

                string initialAppDirectory = "";
                foreach (string valueName in valueNames)
                {
                    if (valueName.Contains(_MRDSExpressStr))
                    {
                        int endIdx = valueName.IndexOf(_MRDSExpressStr) + _MRDSExpressStr.Length;
                        initialAppDirectory = valueName.Substring(0, endIdx);
                        break;
                    }
                }


                if (CheckCodeFilesinDirectory(initialAppDirectory))
                {
                    return initialAppDirectory;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Check if code files can be found directory
        /// </summary>
        /// <param name="initialDirectory"></param>
        /// <returns></returns>
        private static bool CheckCodeFilesinDirectory(string initialDirectory)
        {
            // The directory is used as a raw prefix, so it must end with a backslash. The result
            // is true only when all six files exist under its bin folder, and every check runs
            // even after one has failed.
            bool codeFilesFound = true;

            if (!File.Exists(initialDirectory + "bin\\DssHost.exe"))
            {
                codeFilesFound = false;
            }

            if (!File.Exists(initialDirectory + "bin\\DssNewService.exe"))
            {
                codeFilesFound = false;
            }

            if (!File.Exists(initialDirectory + "bin\\RoboticsCommon.dll"))
            {
                codeFilesFound = false;
            }

            if (!File.Exists(initialDirectory + "bin\\SimulationCommon.dll"))
            {
                codeFilesFound = false;
            }

            if (!File.Exists(initialDirectory + "bin\\SimulationEngine.dll"))
            {
                codeFilesFound = false;
            }

            if (!File.Exists(initialDirectory + "bin\\VPL.exe"))
            {
                codeFilesFound = false;
            }

            return codeFilesFound;
        }

        /// <summary>
        /// Returns string.Empty only when the key is absent; when the key exists without this
        /// value, GetValue returns null and so does this method.
        /// </summary>
        public static string GetCurrentLauncherVersion()
        {
            //Get path of folder storing re-packaged files
            string prePackPathSubKey = "SOFTWARE\\\\MRDSAutoLauncher";

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(prePackPathSubKey);

            if (keyC != null)
            {
                return (string)keyC.GetValue("CurrentLauncherVersion");
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same split between null and string.Empty as GetCurrentLauncherVersion.
        /// </summary>
        public static string GetDefaultMRDSRootDirectory()
        {
            //Get path of folder storing re-packaged files
            string prePackPathSubKey = "SOFTWARE\\\\MRDSAutoLauncher";

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(prePackPathSubKey);

            if (keyC != null)
            {
                return (string)keyC.GetValue("DefaultMRDSRootDirectory");
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens the launcher key for writing and creates it if it is missing. True means the value
        /// was set. Registry exceptions, such as access denied, are not caught and reach the
        /// caller.
        /// </summary>
        public static bool WriteDefaultMRDSRootDirectory(string defaultPathStr)
        {
            //Get path of folder storing re-packaged files
            string prePackPathSubKey = "SOFTWARE\\\\MRDSAutoLauncher";

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(prePackPathSubKey, true);

            if (keyC != null)
            {
                keyC.SetValue("DefaultMRDSRootDirectory", defaultPathStr);
                return true;
            }
            else
            {
                // the subkey doesn't exist
                // try to create it
                RegistryKey keyG = Registry.CurrentUser.CreateSubKey(prePackPathSubKey);

                if (keyG != null)
                {
                    keyG.SetValue("DefaultMRDSRootDirectory", defaultPathStr);
                    return true;
                }
                else
                {
                    // failed
                    return false;
                }
            }
        }

        /// <summary>
        /// Get information of manufacturer
        /// </summary>
        /// <returns></returns>
        public static string[] GetManufacturerInfo()
        {
            //Get path of folder storing re-packaged files
            string prePackPathSubKey = "SOFTWARE\\\\MRDSAutoLauncher";

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(prePackPathSubKey);

            // create return array
            string[] returnInfo = new string[2] { string.Empty, string.Empty };

            // Index 0 holds Manufacturer and index 1 holds SiteURL; either can be null when the
            // key exists but lacks that value.
            if (keyC != null)
            {
                returnInfo[0] = (string)keyC.GetValue("Manufacturer");
                returnInfo[1] = (string)keyC.GetValue("SiteURL");
            }
            else
            {
                returnInfo[0] = string.Empty;
                returnInfo[1] = string.Empty;
            }

            return returnInfo;
        }

        /// <summary>
        /// Writes both values to the same launcher key as WriteDefaultMRDSRootDirectory, and
        /// creates that key when it is missing.
        /// </summary>
        public static bool StoreManufacturerInfo(string Manufacturer, string SiteURL)
        {
            //Get path of folder storing re-packaged files
            string prePackPathSubKey = "SOFTWARE\\\\MRDSAutoLauncher";

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(prePackPathSubKey, true);

            if (keyC != null)
            {
                keyC.SetValue("Manufacturer", Manufacturer);
                keyC.SetValue("SiteURL", SiteURL);

                return true;
            }
            else
            {
                // the subkey doesn't exist
                // try to create it
                RegistryKey keyG = Registry.CurrentUser.CreateSubKey(prePackPathSubKey);

                if (keyG != null)
                {
                    keyG.SetValue("Manufacturer", Manufacturer);
                    keyG.SetValue("SiteURL", SiteURL);

                    return true;
                }
                else
                {
                    // failed
                    return false;
                }
            }
        }

        /// <summary>
        /// Store serial number by GUID
        /// </summary>
        /// <param name="PackGUID"></param>
        /// <param name="sn"></param>
        /// <returns></returns>
        public static bool StoreSerialNumber(string PackGUID, string sn, string secondKey)
        {
            //Get path of folder storing re-packaged files
            string desPathSubKey = "SOFTWARE\\\\MRDSAutoLauncherKey\\\\" + PackGUID;

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.CreateSubKey(desPathSubKey);

            // CreateSubKey opens the per-package key or creates it along with its parent, so the
            // first store for a new PackGUID works; existing SN and SecondKey values are
            // overwritten.
            if (keyC != null)
            {
                keyC.SetValue("SN", sn);
                keyC.SetValue("SecondKey", secondKey);
                return true;
            }
            else
            {
                // can't open or create subkey
                return false;
            }
        }

        /// <summary>
        /// Check copyright info by GUID
        /// </summary>
        /// <param name="PackGUID"></param>
        /// <returns></returns>
        public static bool StoreCopyrightCheck(string PackGUID)
        {
            //Get path of folder storing re-packaged files
            string desPathSubKey = "SOFTWARE\\\\MRDSAutoLauncherKey\\\\" + PackGUID;

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.CreateSubKey(desPathSubKey);

            if (keyC != null)
            {
                keyC.SetValue("Copyright", "Checked");
                return true;
            }
            else
            {
                // can't open or create subkey
                return false;
            }
        }


        /// <summary>
        /// Get register key by given PackGUID
        /// </summary>
        /// <param name="PackGUID"></param>
        /// <returns></returns>
        public static RegistryKey QueryFromPackGUID(string PackGUID)
        {
            //Get path of folder storing re-packaged files
            string desPathSubKey = "SOFTWARE\\\\MRDSAutoLauncherKey\\\\" + PackGUID;

            //open register subkey
            RegistryKey keyC = Registry.CurrentUser.OpenSubKey(desPathSubKey);

            // Opened read-only, and null when the package has no key; the caller owns the returned
            // key and closes it.
            return keyC;
        }


    }

}
