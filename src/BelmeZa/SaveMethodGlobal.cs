/*
 * Keeps registrations keyed by full file path and does the file work for each one. A save writes
 * the registration's version as an int, then lets the save callback write the rest. A load reads
 * that int and passes it, with the reader, to the load callback. A reset deletes the file and
 * calls the reset callback. Every operation first looks its key up, so registration must come
 * first. Exceptions inside save and load are logged and returned as Error.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BelmeZa
{
    /// <summary>
    /// Saves each registered file whole: the file holds the registration's version as an int,
    /// then what its save callback writes.
    /// </summary>
    public class SaveMethodGlobal : ISaveMethodAdvanced
    {
        /// <summary>
        /// The folder and name form the key; the manager id and user flag gate Unregister.
        /// </summary>
        public class RegistrationInfo
        {
            public string m_Path;
            public string m_NameFile;
            public string m_ManagerId;
            public bool m_UserFile;
            public int m_Version;
            public Action<BinaryReader, int> m_Load;
            public Action<BinaryWriter> m_Save;
            public Action m_Reset;
        }

        private readonly Dictionary<string, RegistrationInfo> m_Registrations = new Dictionary<string, RegistrationInfo>();

        /// <summary>
        /// The file name may start with a separator ("/coltData"); it still names a file inside
        /// aPath.
        /// </summary>
        private static string GetFullPath(string aPath, string aNameFile)
        {
            // For "/coltData" the trim makes Path.Combine give coltData inside aPath; a name still
            // rooted would make Combine return it alone, ignoring aPath.
            return Path.Combine(aPath, aNameFile.TrimStart('/', '\\'));
        }

        /// <summary>
        /// A second registration of the same file replaces the first.
        /// </summary>
        public void Register(RegistrationInfo aInfoRegistration)
        {
            m_Registrations[GetFullPath(aInfoRegistration.m_Path, aInfoRegistration.m_NameFile)] = aInfoRegistration;
        }

        public void Unregister(string aPath, string aNameFile, string aManagerId, bool aUserOnly)
        {
            RegistrationInfo xInfo;
            string xKey = GetFullPath(aPath, aNameFile);
            // Removal needs the registering id and, when aUserOnly, a user-file registration;
            // otherwise nothing happens.
            if (m_Registrations.TryGetValue(xKey, out xInfo) && xInfo.m_ManagerId == aManagerId && (!aUserOnly || xInfo.m_UserFile))
            {
                m_Registrations.Remove(xKey);
            }
        }

        /// <summary>
        /// Deletes the file and lets its owner reset the data it holds.
        /// </summary>
        public void ResetDataFile(string aPath, string aNameFile, bool aUserFile)
        {
            string xFullPath = GetFullPath(aPath, aNameFile);
            // The file is deleted even when it is unregistered; only the reset callback needs a
            // registration.
            if (File.Exists(xFullPath))
            {
                File.Delete(xFullPath);
            }
            RegistrationInfo xInfo;
            if (m_Registrations.TryGetValue(xFullPath, out xInfo) && xInfo.m_Reset != null)
            {
                xInfo.m_Reset();
            }
        }

        public ESaveResult SaveDataToFile(string aPath, string aNameFile, bool aUserFile)
        {
            RegistrationInfo xInfo;
            string xFullPath = GetFullPath(aPath, aNameFile);
            if (!m_Registrations.TryGetValue(xFullPath, out xInfo))
            {
                return ESaveResult.NotRegistered;
            }
            try
            {
                Directory.CreateDirectory(aPath);
                // File.Create truncates an older file, and the using block closes it even if the
                // callback throws.
                using (BinaryWriter xWriter = new BinaryWriter(File.Create(xFullPath)))
                {
                    // LoadDataFromFile reads this int back before calling the load callback.
                    xWriter.Write(xInfo.m_Version);
                    xInfo.m_Save(xWriter);
                }
                return ESaveResult.Success;
            }
            catch (Exception xException)
            {
                UnityEngine.Debug.LogError("SaveMethodGlobal: cannot save " + xFullPath + ": " + xException.Message);
                return ESaveResult.Error;
            }
        }

        /// <summary>
        /// With no file yet, the owner's data is reset instead, and FileNotFound is returned.
        /// </summary>
        public ELoadResult LoadDataFromFile(string aPath, string aNameFile, bool aUserFile)
        {
            RegistrationInfo xInfo;
            string xFullPath = GetFullPath(aPath, aNameFile);
            if (!m_Registrations.TryGetValue(xFullPath, out xInfo))
            {
                return ELoadResult.NotRegistered;
            }
            if (!File.Exists(xFullPath))
            {
                // With no file yet, the owner resets to defaults instead of loading.
                if (xInfo.m_Reset != null)
                {
                    xInfo.m_Reset();
                }
                return ELoadResult.FileNotFound;
            }
            try
            {
                using (BinaryReader xReader = new BinaryReader(File.OpenRead(xFullPath)))
                {
                    // The callback gets the version stored in the file, which may differ from the
                    // current m_Version.
                    int xVersion = xReader.ReadInt32();
                    xInfo.m_Load(xReader, xVersion);
                }
                return ELoadResult.Success;
            }
            catch (Exception xException)
            {
                // A file shorter than four bytes, or a load callback that throws, ends here.
                UnityEngine.Debug.LogError("SaveMethodGlobal: cannot load " + xFullPath + ": " + xException.Message);
                return ELoadResult.Error;
            }
        }
    }
}
