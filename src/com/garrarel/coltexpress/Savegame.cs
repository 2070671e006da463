/*
 * Keeps two key-value stores, game data and settings, writes each to its own file through
 * ProfileManager, and keeps game data in sync with an online account. Get and Set store the five
 * primitive types as they are and every other type as a JSON string; each setter raises a dirty
 * flag that Save checks before writing, and removed game-data keys are queued for deletion on the
 * server. Login state comes from two sources, the game server and the REST account, and
 * OnUserAuthenticated runs once both have succeeded. It wipes local game data when the stored
 * player id differs, then pulls server data and merges it entry by entry. Server posts are
 * serialized, and calls made while one is in flight collapse into a single follow-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.zenmerix.async;
using DG.Tweening;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class Savegame : MonoSingleton<Savegame>
    {
        /// <summary>
        /// Given to ProfileManager for both files at registration; the load callbacks receive a
        /// version number and forward it to SaveData.ReadBinary.
        /// </summary>
        public const int SAVE_VERSION = 2;

        #region Private Member


        /// <summary>
        /// Each name is the key used for Register, Unregister, LoadDataFromFile and SaveDataToFile,
        /// so all four calls must use the same constant.
        /// </summary>
        private const string SAVE_DATA_FILENAME = "/coltData";
        private const string SAVE_SETTINGS_FILENAME = "/coltSettings";

        #endregion

        #region Properties

        /// <summary>
        /// Becomes true only in OnUserAuthenticated and false on disconnect; it gates the server
        /// pull in Load, the server push in Save and the lobby update in Merge.
        /// </summary>
        public bool IsAuthenticated { get; private set; }
        
        #endregion
        
        #region Private

        /// <summary>
        /// Dirty flags: Save writes a file only when its flag is set and then clears both, so a
        /// value set and never saved is lost on the next load.
        /// </summary>
        private bool m_hasSettingChanged;
        private bool m_hasGameDataChanged;
        public SaveData m_gameData;
        /// <summary>
        /// Filled by DeleteGameData and ResetData, emptied entry by entry when Set writes the same
        /// key again, and sent to the server after each post.
        /// </summary>
        private List<string> m_deletedKeys;
        private SaveData m_settingData;
        private bool m_localIsLoad;
        /// <summary>
        /// m_isLoading drops a second server pull while one is pending; m_isSaving and
        /// m_saveOnServerNeeded let at most one extra post wait behind the current one.
        /// </summary>
        private bool m_isLoading;
        private bool m_isSaving;
        private bool m_saveOnServerNeeded;
        /// <summary>
        /// Both logins must succeed, in either order, before OnUserAuthenticated runs; whichever
        /// succeeds second triggers it.
        /// </summary>
        private bool m_isLoginRestAPI;
        private bool m_isLoginServer;

        #endregion
        
        /// <summary>
        /// Detaches from each manager only if it still exists; the handlers added in WaitInit have
        /// to be removed so the managers keep no reference to this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (ProfileManager.Instance != null) {
                ProfileManager.InstanceQuick.Unregister(SAVE_DATA_FILENAME);
                ProfileManager.InstanceQuick.Unregister(SAVE_SETTINGS_FILENAME);
            }

            if (MonoSingleton<DoWOnlineManager>.IsInstantiated) {
                MonoSingleton<DoWOnlineManager>.Instance.DisconnectedFromServerEvent -= OnDisconnectedFromServerEvent;
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent -=
                    OnServerUserAuthenticatedEvent;
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent -=
                    OnServerUserAuthentificationFailed;
            }

            if (MonoSingleton<DoWAccountManager>.IsInstantiated) {
                MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated -= OnRestAPIUserAuthenticatedEvent;
            }

            base.OnDestroy();
        }

        
        /// <summary>
        /// The stores and the deleted-key list are created first because the callbacks registered
        /// next write into them and FirstLoad reads both files right away.
        /// </summary>
        protected override void Init() {
            m_gameData = new SaveData();
            m_settingData = new SaveData();
            m_deletedKeys = new List<string>();

            ProfileManager.InstanceQuick.Register(SAVE_DATA_FILENAME, LoadData, SaveData, ResetData, SAVE_VERSION);
            ProfileManager.InstanceQuick.Register(SAVE_SETTINGS_FILENAME, LoadSettings, SaveSettings, ResetSettings,
                SAVE_VERSION);

            FirstLoad();

            // Online hooks are set up in a coroutine because the online manager may not exist yet
            // at this point.
            StartCoroutine(WaitInit());
        }

        /// <summary>
        /// Polls once per frame until the online manager exists and has a server connection. It
        /// then reads the current login state, since logins that finished before the subscription
        /// will not raise their events again, and only afterwards subscribes to future login,
        /// failure and disconnect events.
        /// </summary>
        private IEnumerator WaitInit() {
            while (!MonoSingleton<DoWOnlineManager>.IsInstantiated) {
                yield return new WaitForEndOfFrame();
            }

            while (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection == null) {
                yield return new WaitForEndOfFrame();
            }

            m_isLoginServer = MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected;
            m_isLoginRestAPI = MonoSingleton<DoWAccountManager>.Instance.IsAuthenticate;
            if (m_isLoginServer && m_isLoginRestAPI) {
                OnUserAuthenticated();
            }

            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent +=
                OnServerUserAuthenticatedEvent;
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent +=
                OnServerUserAuthentificationFailed;
            MonoSingleton<DoWOnlineManager>.Instance.DisconnectedFromServerEvent +=
                OnDisconnectedFromServerEvent;

            MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated += OnRestAPIUserAuthenticatedEvent;
        }

        /// <summary>
        /// Save(false) writes any changed file and, when authenticated and game data changed, also
        /// posts game data to the server.
        /// </summary>
        private void OnApplicationQuit() {
            if (MonoSingleton<Savegame>.IsInstantiated) {
                MonoSingleton<Savegame>.Instance.Save(false);
            }
        }

        /// <summary>
        /// Unity calls this on both pause and resume, and pauseStatus is not checked, so the SFX
        /// setting is logged and a save happens in both directions.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus) {
            Dictionary<string, string> paramAmplitude = new Dictionary<string, string>();
            paramAmplitude["SFX"] = (!MonoSingleton<SoundManager>.Instance.MuteSFX).ToString();

            MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.SettingChange, paramAmplitude);

            if (MonoSingleton<Savegame>.IsInstantiated) {
                MonoSingleton<Savegame>.Instance.Save(false);
            }
        }

        public T GetGameData<T>(String key) where T : IConvertible {
            return Get<T>(key, m_gameData);
        }

        public T GetSetting<T>(String key) where T : IConvertible {
            return Get<T>(key, m_settingData);
        }

        /// <summary>
        /// A missing key gives default(T), which cannot be told apart from a stored default, so
        /// callers that care use Exist first. Primitive types go through Convert.ChangeType: a
        /// stored int 5 read as long gives 5L, and a stored string "12" read as int gives 12.
        /// </summary>
        public T Get<T>(string key, SaveData aSaveData) where T : IConvertible {
            if (!Exist(key, aSaveData)) {
                return default(T);
            }

            var result = aSaveData.SavedObjects[key].Object;
            if (typeof(T) == typeof(int)) {
                return (T) Convert.ChangeType(result, typeof(int));
            }

            if (typeof(T) == typeof(long)) {
                return (T) Convert.ChangeType(result, typeof(long));
            }

            if (typeof(T) == typeof(bool)) {
                return (T) Convert.ChangeType(result, typeof(bool));
            }

            if (typeof(T) == typeof(float)) {
                return (T) Convert.ChangeType(result, typeof(float));
            }

            if (typeof(T) == typeof(string)) {
                return (T) Convert.ChangeType(result, typeof(string));
            }

            // Any other T was written by Set as a JSON string, so the stored object is cast to
            // string and parsed; a non-string entry here throws InvalidCastException.
            var data = JsonUtility.FromJson<T>((string) result);
            return (T) (Convert.ChangeType(data, typeof(T)));
        }

        /// <summary>
        /// Settings are always stored as Local; they are never posted to the server.
        /// </summary>
        public void SetSetting<T>(String key, T value) where T : IConvertible {
            m_hasSettingChanged = true;
            Set<T>(key, value, com.garrarel.coltexpress.SaveData.ESaveType.Local, m_settingData);
        }

        /// <summary>
        /// Game data defaults to Both, which Merge settles through MergeObj when the key exists
        /// locally and on the server.
        /// </summary>
        public void SetGameData<T>(String key, T value, SaveData.ESaveType saveType = com.garrarel.coltexpress.SaveData.ESaveType.Both) where T : IConvertible {
            m_hasGameDataChanged = true;
            Set<T>(key, value, saveType, m_gameData);
        }

        /// <summary>
        /// Converts the value to its exact primitive type so the boxed object's runtime type
        /// matches T, which MergeObj relies on when comparing two entries. For example
        /// SetGameData&lt;int&gt;("GamesWon", 3) stores a boxed int 3. An existing entry is
        /// replaced whole, save type included.
        /// </summary>
        private void Set<T>(String key, T value, SaveData.ESaveType saveType, SaveData data)
            where T : IConvertible {
            SaveData.SavedObject saveObj;
            saveObj = new SaveData.SavedObject();
            saveObj.SaveType = saveType;
            if (typeof(T) == typeof(int)) {
                saveObj.Object = (int) Convert.ChangeType(value, typeof(int));
            }
            else if (typeof(T) == typeof(long)) {
                saveObj.Object = (long) Convert.ChangeType(value, typeof(long));
            }
            else if (typeof(T) == typeof(bool)) {
                saveObj.Object = (bool) Convert.ChangeType(value, typeof(bool));
            }
            else if (typeof(T) == typeof(float)) {
                saveObj.Object = (float) Convert.ChangeType(value, typeof(float));
            }
            else if (typeof(T) == typeof(string)) {
                saveObj.Object = (string) Convert.ChangeType(value, typeof(string));
            }
            else {
                saveObj.Object = (string) Convert.ChangeType(JsonUtility.ToJson(value), typeof(string));
            }

            //si la clef était marquée pour supprimer on l'empeche car on va la rajouter
            if (m_deletedKeys.Contains(key)) {
                m_deletedKeys.Remove(key);
            }

            data.SavedObjects[key] = saveObj;
        }

        public bool SettingExist(String key) {
            return Exist(key, m_settingData);
        }

        public bool GameDataExist(String key) {
            return Exist(key, m_gameData);
        }

        /// <summary>
        /// Checks presence only; a key holding null or 0 still counts as existing.
        /// </summary>
        public bool Exist(string key, SaveData aSaveData) {
            return aSaveData.SavedObjects.ContainsKey(key);
        }

        /// <summary>
        /// The server push needs all three conditions: authenticated, localOnly false and changed
        /// game data. If the player is not connected it waits up to 10 seconds; if no connection
        /// comes, nothing is posted. Both flags are cleared whatever happens online, so a dropped
        /// push is not retried until game data changes again.
        /// </summary>
        public void Save(bool localOnly = false) {
            if (m_hasGameDataChanged) {
                ProfileManager.InstanceQuick.SaveDataToFile(SAVE_DATA_FILENAME);
            }

            if (m_hasSettingChanged) {
                ProfileManager.InstanceQuick.SaveDataToFile(SAVE_SETTINGS_FILENAME);
            }

            m_localIsLoad = true;

            if (IsAuthenticated && !localOnly && m_hasGameDataChanged) {
                if (!MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected) {
                    StartCoroutine(WaitConnectPlayer(10.0f, SaveOnServer));
                }
                else {
                    SaveOnServer();
                }
            }

            // Cleared only after the server branch, because that branch reads
            // m_hasGameDataChanged.
            m_hasGameDataChanged = false;
            m_hasSettingChanged = false;
        }


        /// <summary>
        /// Unlike FirstLoad, this also refreshes achievements and, when authenticated, pulls and
        /// merges server data.
        /// </summary>
        public void Load() {
            ProfileManager.InstanceQuick.LoadDataFromFile(SAVE_DATA_FILENAME);
            ProfileManager.InstanceQuick.LoadDataFromFile(SAVE_SETTINGS_FILENAME);

            m_localIsLoad = true;

            MonoSingleton<AchievementManager>.Instance.ReloadAchievementData();

            if (IsAuthenticated) {
                LoadFromServer();
            }
        }

        /// <summary>
        /// Used from Init; it only reads the two files, without touching AchievementManager or the
        /// server.
        /// </summary>
        private void FirstLoad() {
            ProfileManager.InstanceQuick.LoadDataFromFile(SAVE_DATA_FILENAME);
            ProfileManager.InstanceQuick.LoadDataFromFile(SAVE_SETTINGS_FILENAME);

            m_localIsLoad = true;
        }

        /// <summary>
        /// The deadline is fixed once: with Time.time at 100 and a delay of 10 it is 110. The loop
        /// checks the connection once per frame after at least one frame; once Time.time passes 110
        /// it exits without calling the callback.
        /// </summary>
        private IEnumerator WaitConnectPlayer(float aMaxDelay, Action aCallBack) {
            float t = Time.time + aMaxDelay;

            yield return new WaitForEndOfFrame();

            while (!MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected) {
                yield return new WaitForEndOfFrame();

                if (t < Time.time) {
                    yield break;
                }
            }

            if (aCallBack != null) {
                aCallBack();
            }
        }


        /// <summary>
        /// ProfileManager callbacks registered in Init; they only forward the stream to the store's
        /// binary methods.
        /// </summary>
        private void SaveData(BinaryWriter aWriter) {
            m_gameData.WriteBinary(aWriter);
        }

        private void SaveSettings(BinaryWriter aWriter) {
            m_settingData.WriteBinary(aWriter);
        }

        private void LoadData(BinaryReader aReader, int version) {
            m_gameData.ReadBinary(aReader, version);
        }

        private void LoadSettings(BinaryReader aReader, int version) {
            m_settingData.ReadBinary(aReader, version);
        }


        /// <summary>
        /// Success records the REST login and completes authentication if the server login is
        /// already done; failure clears the flag.
        /// </summary>
        private void OnRestAPIUserAuthenticatedEvent(bool aSuccess) {
            if (aSuccess) {
                m_isLoginRestAPI = true;
                if (m_isLoginServer) {
                    OnUserAuthenticated();
                }
            }
            else {
                m_isLoginRestAPI = false;
            }
        }

        private void OnServerUserAuthentificationFailed(
            AsyncConnectionErrorRequest aRequest) {
            m_isLoginServer = false;
        }

        /// <summary>
        /// Mirror of the REST handler: completes authentication only if the REST login already
        /// succeeded.
        /// </summary>
        private void OnServerUserAuthenticatedEvent(AsyncConnectedRequest aRequest) {
            m_isLoginServer = true;

            if (m_isLoginRestAPI) {
                OnUserAuthenticated();
            }
        }

        /// <summary>
        /// When the stored player id differs from the connected one, local game data belongs to
        /// another account: login and password are kept, everything else is cleared, the new id is
        /// stored and a local-only save follows before the server pull. Clearing here does not fill
        /// m_deletedKeys, so the old account's keys are not queued for server deletion.
        /// </summary>
        private void OnUserAuthenticated() {
            var playerID = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id;
            if (CheckUserHasChanged()) {
                var login = GetGameData<String>(SaveGameKey.ONLINE__LOGIN);
                var password = GetGameData<String>(SaveGameKey.ONLINE__PASSWORD);

                // A missing entry reads as null; it is replaced by an empty string so both entries
                // exist again after the clear.
                if (login == null) {
                    login = string.Empty;
                }

                if (password == null) {
                    password = string.Empty;
                }

                m_gameData.SavedObjects.Clear();


                SetGameData(SaveGameKey.ONLINE__LOGIN, login, com.garrarel.coltexpress.SaveData.ESaveType.Local);
                SetGameData(SaveGameKey.ONLINE__PASSWORD, password, com.garrarel.coltexpress.SaveData.ESaveType.Local);

                // Kept false during Save(true) and set back right after, before the server pull.
                IsAuthenticated = false;

                // Stored as Local, so Merge keeps this local value and never takes a server value
                // for an existing key.
                SetGameData(SaveGameKey.ONLINE__ID, playerID, com.garrarel.coltexpress.SaveData.ESaveType.Local);

                Save(true);

                IsAuthenticated = true;

                LoadFromServer();
            }
            else {
                IsAuthenticated = true;

                SetGameData(SaveGameKey.ONLINE__ID, playerID, com.garrarel.coltexpress.SaveData.ESaveType.Local);

                LoadFromServer();
            }
        }

        /// <summary>
        /// All three flags are cleared, so both logins must succeed again before server sync
        /// resumes.
        /// </summary>
        private void OnDisconnectedFromServerEvent() {
            IsAuthenticated = false;
            m_isLoginServer = false;
            m_isLoginRestAPI = false;
        }

        /// <summary>
        /// The handler is subscribed before the request, so a reply raised during GetPlayerGameData
        /// is not missed.
        /// </summary>
        private void LoadFromServer() {
            if (m_isLoading)
                return;

            m_isLoading = true;
            MonoSingleton<DoWAccountManager>.Instance.OnGetProfileGameData += OnGetProfileGameData_Handler;
            MonoSingleton<DoWAccountManager>.Instance.GetPlayerGameData();
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs once per request; on failure nothing is merged and
        /// local data stays as it is.
        /// </summary>
        private void OnGetProfileGameData_Handler(bool success, SaveData data, int www_id) {
            MonoSingleton<DoWAccountManager>.Instance.OnGetProfileGameData -= OnGetProfileGameData_Handler;

            m_isLoading = false;

            if (success) {
                Merge(data);
                MonoSingleton<AchievementManager>.Instance.ReloadAchievementData();
            }
        }

        /// <summary>
        /// If a post is in flight, this call only sets m_saveOnServerNeeded, and the handler
        /// repeats the post once at the end, sending whatever m_gameData holds then. Empty game
        /// data skips the request and calls the handler directly as a success.
        /// </summary>
        private void SaveOnServer() {
            if (m_isSaving) {
                m_saveOnServerNeeded = true;
                return;
            }

            m_isSaving = true;

            MonoSingleton<DoWAccountManager>.Instance.OnPostProfileGameData += OnPostProfileGameData_Handler;

            if (m_gameData.SavedObjects.Count > 0) {
                MonoSingleton<DoWAccountManager>.Instance.SendPlayerGameData(m_gameData);
            }
            else {
                OnPostProfileGameData_Handler(true);
            }
        }


        /// <summary>
        /// On success the leaderboard gets three stored counters plus the connected player's game
        /// count. The deleted keys are sent after this whatever the result; m_isSaving is then
        /// released and any queued post runs.
        /// </summary>
        private void OnPostProfileGameData_Handler(bool success) {
            MonoSingleton<DoWAccountManager>.Instance.OnPostProfileGameData -= OnPostProfileGameData_Handler;
            if (success) {
                if (MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected) {
                    MonoSingleton<DoWAccountManager>.Instance.SendScoreToLeaderboard(GetGameData<int>(SaveGameKey.PROFILE__GAMES_WON),
                                                                                     GetGameData<int>(SaveGameKey.PROFILE__BEST_LOOTERS),
                                                         GetGameData<int>(SaveGameKey.PROFILE__GUNSLINGER),
                                                                                     MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.nb_games);
                }
                else {
                    Debug.LogWarning("SaveGame::OnPostProfileGameData_Handler player is null");
                }
            }

            if (m_deletedKeys.Count > 0) {
                MonoSingleton<DoWAccountManager>.Instance.RemovePlayerGameData(com.garrarel.coltexpress.SaveData.DeleteAllDataJson(m_deletedKeys));
            }

            m_isSaving = false;

            if (m_saveOnServerNeeded) {
                m_saveOnServerNeeded = false;
                SaveOnServer();
            }
        }

        /// <summary>
        /// Keys missing locally are added. For existing keys the server entry's SaveType decides:
        /// Local keeps the local value, Server takes the server value, and Both keeps the result of
        /// MergeObj. Example: local GamesWon 4 and server GamesWon 7, both Both, gives 7. The
        /// closing Save posts the merged data back when authenticated.
        /// </summary>
        private void Merge(SaveData data) {
            m_hasGameDataChanged = true;
            foreach (KeyValuePair<string, SaveData.SavedObject> keyValue in data.SavedObjects) {
                if (!GameDataExist(keyValue.Key)) {
                    m_gameData.SavedObjects.Add(keyValue.Key, keyValue.Value);
                }
                else {
                    switch (keyValue.Value.SaveType) {
                        case com.garrarel.coltexpress.SaveData.ESaveType.Local:
                            continue;
                        case com.garrarel.coltexpress.SaveData.ESaveType.Server:
                            m_gameData.SavedObjects[keyValue.Key] = keyValue.Value;
                            break;
                        case com.garrarel.coltexpress.SaveData.ESaveType.Both:
                            m_gameData.SavedObjects[keyValue.Key] =
                                MergeObj(keyValue.Value, m_gameData.SavedObjects[keyValue.Key]);
                            break;
                        default:
                            // Reached only for a SaveType value outside the three cases.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            if (IsAuthenticated) {
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.DoWAccountManager_OnGetProfileGameData(true, m_gameData,
                                                                                                      MonoSingleton<
                                                                                                          DoWOnlineManager
                                                                                                      >.Instance
                                                                                                      .Persistence
                                                                                                      .ConnectedPlayer.w_w_w_id);
            }

            Save();
        }

        /// <summary>
        /// Both objects must have the same runtime type, or it throws. For ints the larger wins and
        /// a tie returns obj2, the local entry: server 7 against local 4 gives the server entry, 5
        /// against 5 gives the local one. Every other type, long and float included, returns obj1,
        /// the server entry.
        /// </summary>
        private SaveData.SavedObject MergeObj(SaveData.SavedObject obj1, SaveData.SavedObject obj2) {
            var type1 = obj1.Object.GetType();

            if (type1 != obj2.Object.GetType()) {
                throw new ArgumentException("Savegame::MergeObj - Cannot merge two objects of different type");
            }

            if (type1 == typeof(int)) {
                return (((int) obj1.Object > (int) obj2.Object) ? obj1 : obj2);
            }

            return obj1;
        }

        /// <summary>
        /// Every current key is queued for server deletion before the clear, and the dirty flag
        /// makes the next Save write the empty store.
        /// </summary>
        private void ResetData() {
            m_hasGameDataChanged = true;

            m_deletedKeys.AddRange(m_gameData.SavedObjects.Keys);

            m_gameData.SavedObjects.Clear();
        }

        /// <summary>
        /// No keys are queued, since settings are never sent to the server.
        /// </summary>
        private void ResetSettings() {
            m_hasSettingChanged = true;
            m_settingData.SavedObjects.Clear();
        }

        /// <summary>
        /// Missing keys are ignored, so the dirty flag is raised only on an actual removal.
        /// </summary>
        public void DeleteSetting(string key) {
            if (m_settingData.SavedObjects.ContainsKey(key)) {
                m_settingData.SavedObjects.Remove(key);
                m_hasSettingChanged = true;
            }
        }

        /// <summary>
        /// Also queues the key, so the next successful server post is followed by a request to
        /// remove it there.
        /// </summary>
        public void DeleteGameData(string key) {
            if (m_gameData.SavedObjects.ContainsKey(key)) {
                m_gameData.SavedObjects.Remove(key);
                m_deletedKeys.Add(key);
                m_hasGameDataChanged = true;
            }
        }

        /// <summary>
        /// Returns false when no id is stored, so a first login keeps the local data, and false
        /// when the player is not connected. Otherwise it compares ids: stored 42 and connected 57
        /// gives true, which triggers the wipe.
        /// </summary>
        private bool CheckUserHasChanged() {
            if (!GameDataExist(SaveGameKey.ONLINE__ID)) {
                return false;
            }
            
            int savedID = GetGameData<int>(SaveGameKey.ONLINE__ID);

            if (!MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected) {
                return false;
            }

            return savedID != MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id;
        }

        /// <summary>
        /// Resets both stores and saves at once. When authenticated, the now empty game data skips
        /// the post, goes straight to the success handler, sends zero counters to the leaderboard
        /// and then requests removal of every old key.
        /// </summary>
        [Cheat("Savegame", "DeleteAll")]
        public static void Clear() {
            MonoSingleton<Savegame>.Instance.ResetData();
            MonoSingleton<Savegame>.Instance.ResetSettings();
            MonoSingleton<Savegame>.Instance.Save();
        }
    }
}
