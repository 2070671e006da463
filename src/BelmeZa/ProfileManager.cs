/*
 * A front over one SaveMethodGlobal that puts every file in Application.persistentDataPath.
 * Register wraps the callbacks in a registration whose manager id is the file name. SaveDataToFile
 * and LoadDataFromFile then look the file up by folder plus name, log the outcome and return it. A
 * file must be registered first, or the result is NotRegistered.
 */
using System;
using System.IO;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Keeps the application's save files in the persistent data folder. An owner registers a file
    /// with its load, save and reset callbacks, then asks for the file to be saved or loaded.
    /// </summary>
    public class ProfileManager : MonoSingleton<ProfileManager>
    {
        private readonly SaveMethodGlobal m_SaveMethod = new SaveMethodGlobal();

        public static ProfileManager InstanceQuick
        {
            get { return Instance; }
        }

        private static string SavePath
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// m_UserFile stays false and the manager id equals the file name, which is what Unregister
        /// below passes back to match.
        /// </summary>
        public void Register(string aNameFile, Action<BinaryReader, int> aLoad, Action<BinaryWriter> aSave, Action aReset, int aVersion)
        {
            SaveMethodGlobal.RegistrationInfo xInfo = new SaveMethodGlobal.RegistrationInfo();
            xInfo.m_Path = SavePath;
            xInfo.m_NameFile = aNameFile;
            xInfo.m_ManagerId = aNameFile;
            xInfo.m_Version = aVersion;
            xInfo.m_Load = aLoad;
            xInfo.m_Save = aSave;
            xInfo.m_Reset = aReset;
            m_SaveMethod.Register(xInfo);
        }

        public void Unregister(string aNameFile)
        {
            m_SaveMethod.Unregister(SavePath, aNameFile, aNameFile, false);
        }

        public ESaveResult SaveDataToFile(string aNameFile)
        {
            ESaveResult xResult = m_SaveMethod.SaveDataToFile(SavePath, aNameFile, false);
            // The leading slash is trimmed only for the log line; the lookup still gets the name
            // as given.
            UnityEngine.Debug.Log("ProfileManager: save " + aNameFile.TrimStart('/') + ": " + xResult);
            return xResult;
        }

        public ELoadResult LoadDataFromFile(string aNameFile)
        {
            ELoadResult xResult = m_SaveMethod.LoadDataFromFile(SavePath, aNameFile, false);
            UnityEngine.Debug.Log("ProfileManager: load " + aNameFile.TrimStart('/') + ": " + xResult);
            return xResult;
        }
    }
}
