namespace BelmeZa
{
    /// <summary>
    /// The interface for advanced save methods.
    /// </summary>
    public interface ISaveMethodAdvanced
    {
        /// <summary>
        /// Registers the manager to the saving system.
        /// </summary>
        void Register(SaveMethodGlobal.RegistrationInfo aInfoRegistration);
        
        /// <summary>
        /// Unregisters the file by specifying file name and path.
        /// </summary>
        void Unregister(string aPath, string aNameFile,
            string aManagerId, bool aUserOnly);
        
        /// <summary>
        /// Reset file actions.
        /// </summary>
        void ResetDataFile(string aPath, string aNameFile, bool aUserFile);
        
        /// <summary>
        /// Save data to a data file.
        /// </summary>
        ESaveResult SaveDataToFile(string aPath, string aNameFile, bool aUserFile);

        /// <summary>
        /// Load data from a data file.
        /// </summary>
        ELoadResult LoadDataFromFile(string aPath, string aNameFile, bool aUserFile);
    }
}
