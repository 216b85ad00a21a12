/*
 * Holds the game's session state on top of the base context. It picks which encrypted local save
 * belongs to this device and exposes the local settings and the current user as cached data backed
 * by an encrypted cache. It switches between guest, Facebook and Game Center identities. The
 * constructor resolves the keychain id first, then loads settings before the user save, because
 * the user getter reads the current user id from the settings. Lazily built providers merge friend
 * and referred-friend data into the current user's save, and promise chains fetch, acknowledge and
 * send notifications through the server.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Taldavex;
using Taldavex.Data;
using Taldavex.Logger;
using Taldavex.Promise;
using Taldavex.Requests.Entity;
using Taldavex.Functional;
using CoreEngine.Social;
using FenteRa.Analytics;
using static Scenes;
using NotificationResponse = Taldavex.Requests.User.Notifications.NotificationResponse;

public partial class GameContext : TaldavexContext
{
    // Release. The setting GAME_SERVER ("host:port", plain http) points the game at another server, such as the local stand-in.
    public static string ServerAddress { get { return ServerSetting != null ? ServerSetting[0] : "game-server.example"; } }
    /// <summary>
    /// The setting must have the form "host:port" with a port that fits a ushort. For example,
    /// "localhost:8080" gives port 8080. A value without a colon makes the index [1] throw. Without
    /// the setting, the port is 443.
    /// </summary>
    static ushort ServerPort { get { return ServerSetting != null ? ushort.Parse(ServerSetting[1]) : (ushort)443; } }
    /// <summary>
    /// Read again on every access. An unset or empty variable yields null, which the properties and
    /// the constructor treat as the default server.
    /// </summary>
    static string[] ServerSetting { get { string s = Environment.GetEnvironmentVariable("GAME_SERVER"); return string.IsNullOrEmpty(s) ? null : s.Split(':'); } }
    /// <summary>
    /// All bits set; the constructor clears single bits from this mask.
    /// </summary>
    const Taldavex.UnityContext.Capabilities ServerCapabilities = (Taldavex.UnityContext.Capabilities)(-1);

    /// <summary>
    /// Put before an entity id to form its key in the current user's ReferredFriends, so entity
    /// "abc" is kept under "rf_abc".
    /// </summary>
    public const string ReferredFriendsPrefix = "rf_";

    /// <summary>
    /// Saves are stored under this prefix plus the user id, both as files and as cache keys. The
    /// disk scans below treat only files with this prefix as user saves.
    /// </summary>
    const string SavePrefix = "usr_";
    const string LocalSettingsName = "LocalSettings";

    /// <summary>
    /// PlayerPrefs key holding extra candidate ids joined by '!', split apart in GetCandidateIDs.
    /// </summary>
    public const string ExtractedSwrveDeviceIDName = "ExtractedSwrveDeviceID";

    /// <summary>
    /// Reads and writes go through the lambdas set up in LoadLocalSettings.
    /// </summary>
    public Datum<SaveData.LocalSettings> CurrentSettings;
    /// <summary>
    /// Backed by the cache entry for the settings' CurrentUserId. Setting it also writes the save,
    /// as set up in LoadSaveGame.
    /// </summary>
    public Datum<SaveData.UserData> CurrentUser;

    /// <summary>
    /// Promise of the running or last notification refresh; RefreshNotifications replaces it.
    /// </summary>
    public IPromise NotificationsP;
    /// <summary>
    /// Assigned only when a whole refresh completes. Each key pairs the notification owner id with
    /// the account id used for the request.
    /// </summary>
    public Dictionary<KeyValuePair<string, string>, List<NotificationResponse>> Notifications;

    /// <summary>
    /// Kept so BecomeUser can register the Game Center alias again against a new current user id.
    /// </summary>
    string mGameCenterId;

    /// <summary>
    /// On WebGL the capability bit with value 4 is cleared from the all-bits mask. On other
    /// platforms every bit stays set, except that with GAME_SERVER set the Secure bit (1) is
    /// cleared too, as that server is spoken to over plain http.
    /// </summary>
    public GameContext (MonoBehaviour coroutineRunner) : base(coroutineRunner, ServerAddress, ServerPort, (Taldavex.UnityContext.Capabilities)((int)ServerCapabilities & ~(Application.platform == RuntimePlatform.WebGLPlayer ? 4 : 0) & ~(ServerSetting != null ? 1 : 0)))
    {
        Logger.Notice("Current revision: " + AppInfos.Revision);
        // The device id is looked up only while the keychain holds none; later launches skip the
        // save search entirely.
        if (!IsIDKnown) {
            bool hasUnreadableFacebook;
            // Must run before LastVersion is written below, because IsFirstSave reads that
            // preference to decide whether to search the disk at all.
            var validSaveID = GetSaveID(out hasUnreadableFacebook);
            if (validSaveID != null)
                Logger.Notice("Savegame was restored!");
            // A null id means no save could be read, and UpdateKnownID then falls back to the
            // device identifier.
            UpdateKnownID(validSaveID);

            // Recorded so other code can tell that no readable save was found.
            PlayerPrefs.SetInt("hasUnreadableFacebook", hasUnreadableFacebook ? 1 : 0);
            PlayerPrefs.Save();
        }

        PlayerPrefs.SetString("LastVersion", AppInfos.FullVersionNumber);
        PlayerPrefs.Save();

        // Settings load first: the user getter reads CurrentUserId from them, and the check below
        // reads the user right away.
        LoadLocalSettings();
        LoadSaveGame();

        // The first sync becomes due immediately.
        NextSync = DateTime.Now;

        // The install event is logged once per save; the flag set after it lives in the user data,
        // so a restored save does not log it again. The event name carries the year of
        // FirstPlayedDate, and the payload carries the full day as yyyy-MM-dd.
        if (!CurrentUser.Value.LoggedFirstPlayedMetric.Value) {
            // FirstPlayedDate holds a DateTime in ToBinary form.
            var fpd = DateTime.FromBinary(CurrentUser.Value.FirstPlayedDate.Value);
            FenteRaAnalytics.LogEvent(string.Format("Tracking;InstallDate;{0}", fpd.Year), new Dictionary<string, object>{
                { "date", fpd.ToString("yyyy-MM-dd") }
            }, TargetedAnalytics.All);
            CurrentUser.Value.LoggedFirstPlayedMetric.Value = true;
        }
    }

    static bool IsIDKnown {
        get {
            // Known means the keychain already holds a non-empty device id.
            return !string.IsNullOrEmpty(SystemInfoHelperBinding.KeychainDeviceID);
        }
    }

    void UpdateKnownID(string id)
    {
        var uniqueID = id ?? SystemInfoHelperBinding.DeviceUniqueIdentifier;
        Logger.Notice("SaveGame was set in keychain to " + uniqueID);
        SystemInfoHelperBinding.KeychainDeviceID = uniqueID;
    }

    /// <summary>
    /// The key is used twice: as the id of the built UserData, and as ASCII bytes passed with
    /// EncryptionKey to decryption. Any failure (missing file, wrong key, bad JSON) returns false
    /// and leaves save null.
    /// </summary>
    bool CanReadSave(string file, string key, out SaveData.UserData save)
    {
        save = null;
        try {
            save = new SaveData.UserData(key,
                FileUtil.LoadEncryptedJson(this, file, EncryptionKey, System.Text.Encoding.ASCII.GetBytes(key))
                    .ThrowOrExtract());
            return true;
        }
        catch {
            return false;
        }
    }

    void LoadLocalSettings()
    {
        // The getter runs when the cached value is needed; a failed or missing cache read passes a
        // null dictionary into LocalSettings. The setter writes the new settings back under
        // LocalSettingsName.
        CurrentSettings = new CachedDatum<SaveData.LocalSettings>(() => {

            IDictionary<string, object> settings = mEncryptedCache.Get<SaveData.LocalSettings>(this, LocalSettingsName).Match(ex => (IDictionary<string, object>)null, a => a);
            Debug.Log("Accessing CurrentSettings");
            var newSettings = new SaveData.LocalSettings(LocalSettingsName, settings);
            return newSettings;
        },
        newSettings => {
            mEncryptedCache.Set(this, LocalSettingsName, newSettings);
        }
        );
    }

    void LoadSaveGame()
    {
        // Cleared on each load; BecomeUser reads it to decide whether going back to AppInit is
        // needed.
        GameLoaded = false;

        // The user is rebuilt from the cache entry "usr_" plus the current id; a missing entry
        // passes null.
        CurrentUser = new CachedDatum<SaveData.UserData>(() => {
            var userId = CurrentSettings.Get().CurrentUserId.Get();
            IDictionary<string, object> save = mEncryptedCache.Get<SaveData.UserData>(this, SavePrefix + userId).Match(ex => (IDictionary<string, object>)null, a => a);
            var user = new SaveData.UserData(userId, save);
            if (Debug.isDebugBuild) {
                Logger.Verbose("Initializing User: CurrentUserId=" + userId + " CurrentUser=" + MiniJSON.Json.Serialize(save));
            }
            // Built only for the work its constructor does on the user; the instance is then
            // dropped. The setter path does the same before saving.
            new FTUEDataFixer(user);
            return user;
        },
        newUser => {
            var userId = CurrentSettings.Get().CurrentUserId.Get();
            if (Debug.isDebugBuild) {
                Logger.Verbose("Replacing User: CurrentUserId=" + userId + " CurrentUser=" + MiniJSON.Json.Serialize(newUser));
            }
            new FTUEDataFixer(newUser);
            // The save goes under the id current at the moment of the set, so callers must change
            // CurrentUserId before setting a new user.
            SaveUser(userId, newUser, true);
        }
        );
    }

    static bool IsFirstSave {
        get {
            // Empty only until the constructor has stored LastVersion for the first time with this
            // preference store.
            var lastVersion = PlayerPrefs.GetString("LastVersion", string.Empty);
            return string.IsNullOrEmpty(lastVersion);
        }
    }

    /// <summary>
    /// Order matters: the device id comes first, then the '!'-separated extracted ids, then ids
    /// taken from save file names. An empty preference still adds one empty-string entry, because
    /// Split returns one element. With prefs "a!b" and files "usr_x" and "LocalSettings", the list
    /// is [device, "a", "b", "x"] and generalKeyCount is 3.
    /// </summary>
    static IList<string> GetCandidateIDs(IEnumerable<string> files, out int generalKeyCount)
    {
        var possibleIDs = new List<string>();

        possibleIDs.Add(SystemInfoHelperBinding.DeviceUniqueIdentifier);
        var extractedSwrveDeviceIDs = PlayerPrefs.GetString(ExtractedSwrveDeviceIDName, string.Empty);
        var splitedIDs = extractedSwrveDeviceIDs.Split(new[] { '!' });
        possibleIDs.AddRange(splitedIDs);

        // Marks where the file-derived ids start, which ExtractBestID uses for its early return.
        generalKeyCount = possibleIDs.Count;
        
        foreach (var file in files) {
            var filename = Path.GetFileName(file);
            if (filename.StartsWith(SavePrefix, StringComparison.Ordinal))
                possibleIDs.Add(filename.Substring(SavePrefix.Length));
        }
        return possibleIDs;
    }

    /// <summary>
    /// Tries one key on one file. It keeps the result if it is the first readable save, or if it
    /// compares lower than the best so far (lower CompareTo wins). Exceptions are swallowed so one
    /// bad file does not stop the search.
    /// </summary>
    void TryToReadFileWithID(string id, string file, ref string bestId, ref SaveData.UserData bestSave)
    {
        try {
            var filename = Path.GetFileName(file);
            if (!filename.StartsWith(SavePrefix, StringComparison.Ordinal)) {
                // Do not consider non pure User files such as local settings and unique id file.
                return;
            }

            SaveData.UserData save;
            if (CanReadSave(file, id, out save)) {
                if (bestId == null || save.CompareTo(bestSave) < 0) {
                    bestId = id;
                    bestSave = save;
                }
            }
        }
        catch {
        }
    }

    void TryToReadFilesWithID(string id, string[] files, ref string bestId, ref SaveData.UserData bestSave)
    {
        foreach (var file in files) {
            TryToReadFileWithID(id, file, ref bestId, ref bestSave);
        }
    }

    /// <summary>
    /// Tries every candidate key against every save file. It returns once a hit exists and either
    /// the current key came from a file name or the best key is the device id. Otherwise it keeps
    /// going, so later keys can replace a hit found with an extracted id. With [device, "a", "x"]
    /// and generalKeyCount 2, a hit with "a" still lets "x" be tried. The result is null when
    /// nothing decrypts.
    /// </summary>
    string ExtractBestID()
    {
        var files = Directory.GetFiles(Application.persistentDataPath);
        int generalKeyCount;
        var possibleIDs = GetCandidateIDs(files, out generalKeyCount);

        SaveData.UserData bestSave = null;
        string bestId = null;

        for (int i = 0; i < possibleIDs.Count; ++i) {
            var id = possibleIDs[i];

            TryToReadFilesWithID(id, files, ref bestId, ref bestSave);
            if (bestId != null) {
                if (i >= generalKeyCount || bestId == SystemInfoHelperBinding.DeviceUniqueIdentifier)
                    return bestId;
            }
        }
        return bestId;
    }

    string GetSaveID(out bool hasUnreadableFacebook)
    {
        // On a first launch the disk is not searched and the device identifier is used directly.
        var validID = IsFirstSave ? SystemInfoHelperBinding.DeviceUniqueIdentifier : ExtractBestID();

        hasUnreadableFacebook = string.IsNullOrEmpty(validID);
        return validID;
    }

    /// <summary>
    /// Deletes a save file whose id suffix differs from the given hashed id and leaves files
    /// without the prefix alone. With id "h", "usr_h" stays and "usr_k" is deleted.
    /// </summary>
    static void RemoveUnusedSaveFile(string hashedFacebookId, string file)
    {
        var filename = Path.GetFileName(file);
        if (filename.StartsWith(SavePrefix, StringComparison.Ordinal) && hashedFacebookId != filename.Substring(SavePrefix.Length)) {
            Debug.Log("Deleting file : " + filename);
            File.Delete(file);
        }
    }

    /// <summary>
    /// Each file is handled on its own, so one failed delete is logged and the remaining files are
    /// still processed.
    /// </summary>
    static void RemoveWebGLUnusedSaveFiles()
    {
        var hashedFacebookId = HashedFacebookID;

        var files = Directory.GetFiles(Application.persistentDataPath);

        foreach (var file in files) {
            try {
                RemoveUnusedSaveFile(hashedFacebookId, file);
            }
            catch (Exception exception) {
                Debug.LogException(exception);
            }
        }
    }

    /// <summary>
    /// Acts only when a settings entry exists and its current user differs from HashedFacebookID.
    /// Both keys are then dropped and the trimmed settings are stored through CurrentSettings.Set.
    /// </summary>
    void CleanWebGLLocalSettings()
    {
        IDictionary<string, object> settings = mEncryptedCache.Get<SaveData.LocalSettings>(this, LocalSettingsName).Match(ex => (IDictionary<string, object>)null, a => a);
        if (settings != null && CurrentSettings.Get().CurrentUserId.Get() != HashedFacebookID) {
            settings.Remove("LastSwrveID"); // We need to switch the User to the new one below
            settings.Remove("CurrentUserId"); // We don't want to load the CachedDatum and be invalid
            var localSettings = new SaveData.LocalSettings(LocalSettingsName, settings);
            CurrentSettings.Set(localSettings);
        }
    }

    public bool GameLoaded { get; set; }
    public DateTime NextSync { get; set; }
    
    /// <summary>
    /// With sync false, the same method is queued on the thread pool with sync true, so the caller
    /// returns at once. The lock on the cache serializes the writes made through this method across
    /// threads. Analytics ForceFlush stays on while FTUE2 is not completed.
    /// </summary>
    public void SaveUser(string id, SaveData.UserData usr, bool sync)
    {
        if (!sync) {
            ThreadPool.QueueUserWorkItem(_ => {
                SaveUser(id, usr, true);
            });
        } else {
            FenteRaAnalytics.ForceFlush = !FTUEUtils.IsFtue2Completed;
            lock (mEncryptedCache) {
                mEncryptedCache.Set(this, SavePrefix + id, usr);
            }
        }
    }

    public SaveData.UserData UserUpgrade { get; set; }

    /// Alias Provider for GameCenter accounts

    AliasProvider mGameCenterAliases = null;
    /// <summary>
    /// Built on first access and started at once. Each batch of newly added aliases is registered
    /// with FriendProvider, which builds that provider if needed; a failed registration is caught
    /// and dropped.
    /// </summary>
    public AliasProvider GameCenterAliases {
        get {
            if (mGameCenterAliases != null) {
                Logger.Silly("Accessing GameCenterAliases");
                return mGameCenterAliases;
            }
            Logger.Notice("Initializing GameCenterAliases");
            mGameCenterAliases = new AliasProvider(this, "entity", 200, 1800f);
            mGameCenterAliases.OnChanged += added => {
                foreach (var item in added) {
                    Logger.Verbose("GameCenterAlias Added: " + item);
                }
                FriendProvider.Register(this, added).Catch().Done();
            };
            mGameCenterAliases.Run(this);
            return mGameCenterAliases;
        }
    }

    // Friend Data Provider

    EntityProvider<SaveData.UserData> mFriendProvider;
    /// <summary>
    /// Built and started on first access. Each change merges the incoming entity's level, played
    /// days and case into the current user's friend entry; a null value is only logged.
    /// </summary>
    public EntityProvider<SaveData.UserData> FriendProvider {
        get {
            if (mFriendProvider != null) {
                Logger.Silly("Accessing FriendProvider");
                return mFriendProvider;
            }
            Logger.Notice("Initializing FriendProvider");

            mFriendProvider = new EntityProvider<SaveData.UserData>(50, -1f);
            mFriendProvider.OnChanged += (entityId, newValue) => {
                if (newValue == null) {
                    Logger.Info("Null FriendId: " + entityId);
                } else {
                    try {
                        Logger.Verbose("Updating FriendId: " + entityId);

                        var ssd = CurrentUser.Get();
                        var fdd = ssd.GetFriendData(entityId);
                        // An update with a lower level than the stored one is ignored entirely, so
                        // this path never lowers a friend's level.
                        if (fdd.Level.Get() > newValue.Level.Get()) {
                            Debug.LogWarning("Ami ayant perdu des niveaux : " + entityId);
                            return;
                        }

                        // Kept at least 1: an incoming 0 is stored as 1, and 5 stays 5.
                        var incomingCPD = Mathf.Max(1, newValue.ConsecutivePlayedDays.Get());

                        fdd.ConsecutivePlayedDays.Set(incomingCPD);
                        fdd.Level.Set(newValue.Level.Get());
                        fdd.CurrentCase.Set(newValue.CurrentCase.Get());

                        ssd.Friends[entityId] = fdd;
                    }
                    catch (Exception) {
                        Debug.LogError("Error while trying to get friend data from friend : " + entityId);
                    }
                }
            };
            mFriendProvider.Run(this);
            return mFriendProvider;
        }
    }

    // Referral Data Provider

    EntityProvider<SaveData.UserData> mReferredUserProvider;
    /// <summary>
    /// Built and started on first access. A null value removes the referred friend; otherwise its
    /// level, and when known its long id, are stored under the prefixed key.
    /// </summary>
    public EntityProvider<SaveData.UserData> ReferredUserProvider {
        get {
            if (mReferredUserProvider != null)
                return mReferredUserProvider;
            Logger.Notice("Initializing ReferredUserProvider");

            mReferredUserProvider = new EntityProvider<SaveData.UserData>(50, -1f);
            mReferredUserProvider.OnChanged += (entityId, newValue) => {
                if (newValue == null) {
                    Logger.Info("Removing ReferredFriendId: " + entityId);
                    CurrentUser.Get().ReferredFriends.Remove(ReferredFriendsPrefix + entityId);
                } else {
                    try {
                        Logger.Verbose("Updating Referred Friend Id: " + entityId);

                        var ssd = CurrentUser.Get();
                        var rfd = ssd.GetReferredFriendData(ReferredFriendsPrefix + entityId);

                        rfd.Level.Set(newValue.Level.Get());

                        // The long id is copied only when the mapping knows this entity; otherwise
                        // the stored value is kept.
                        if (BranchWrapper.HashedIdMapping.ContainsKey(entityId)) {
                            rfd.LongSwrveId.Set(BranchWrapper.HashedIdMapping[entityId]);
                        }

                        ssd.ReferredFriends[ReferredFriendsPrefix + entityId] = rfd;
                    }
                    catch (Exception) {
                        Debug.LogError("Error while trying to get referred friend data from id : " + entityId);
                    }
                }
            };
            mReferredUserProvider.Run(this);
            return mReferredUserProvider;
        }
    }

    public IDictionary<string, UserDetail> FacebookUserDetails {
        get {
            return SocialController.GetAllFriends(SocialNetwork.Facebook);
        }
    }

    public static UserDetail CurrentUserDetail {
        get {
            // The Facebook detail wins; Game Center's is used only when Facebook gives null.
            return SocialController.GetUserDetail(SocialNetwork.Facebook) ?? SocialController.GetUserDetail(SocialNetwork.GameCenter);
        }
    }

    public IDictionary<string, UserDetail> GameCenterUserDetails {
        get {
            return SocialController.GetAllFriends(SocialNetwork.GameCenter);
        }
    }

    /// <summary>
    /// Rebuilt by each GetFriends call; maps a game user id to the Game Center detail of the friend
    /// behind it.
    /// </summary>
    Dictionary<string, UserDetail> mUserFromGCID = new Dictionary<string, UserDetail>();
    public IDictionary<string, UserDetail> UserFromGCID {
        get {
            return mUserFromGCID;
        }
    }

    public bool IsFacebook { get; protected set; }
    public bool IsGameCenter { get; protected set; }

    public IPromise SetFacebookId(string facebookId)
    {
        Logger.Notice("Setting FacebookId to " + facebookId);
        // Starts true only when the id differs from the save's entity. The lambdas below may set
        // it to true as well, and BecomeUser receives the captured variable's value at the time
        // that step runs.
        var reloadGame = facebookId != CurrentUser.Get().EntityId.Get();
        var currentUser = CurrentUser.Get();
        return FriendProvider.GetAsync(this, false, facebookId)
            .ThenAsync<SaveData.UserData>(
                users => {
                    var serverSaveGame = users[facebookId];
                    // The local save wins when the server has none, or when it compares lower and
                    // its entity id still contains the device identifier.
                    if (serverSaveGame == null || (
                        serverSaveGame != null && 
                        currentUser.CompareTo(serverSaveGame) < 0 && 
                        currentUser.EntityId.Get().Contains(DeviceIdentifier))
                        ) {
                        Logger.Info("Savegame Did not exist on server Or the local current user guest save is better than the server version, Overwriting with current local save");
                        // The local save is re-keyed to the Facebook id before it is uploaded.
                        currentUser.EntityId.Set(facebookId);
                        currentUser.LongSwrveID.Set(currentUser.LongSwrveID.Get());
                        // An already cached save for the Facebook id is preferred; the current
                        // user is the fallback.
                        var nextUser = mEncryptedCache
                            .Get<SaveData.UserData>(this, SavePrefix + facebookId)
                            .Or(() => {
                                Logger.Verbose("Disabling ReloadGame for this SetFacebookId because the same save will be reused");
                                reloadGame = true;
                                return currentUser;
                            })
                        ;
                        // A failed force-save is logged, and the chain still resolves with
                        // nextUser.
                        return Taldavex.Requests.Entity.Storage.SendForceSaveRequest(this, nextUser, 1)
                            .Catch(Logger.Exception)
                            .ThenAsync<SaveData.UserData>(() => Deferred<SaveData.UserData>.Success(nextUser))
                        ;
                    }

                    // Otherwise the choice is between the locally cached save for this id and the
                    // server's copy.
                    return Deferred<SaveData.UserData>.Success(
                        mEncryptedCache
                            .Get<SaveData.UserData>(this, SavePrefix + facebookId)
                            .Match(
                                ex => { 
                                    Logger.Verbose("Using Server's SaveGame because the savegame was not in local cache but was present on the server");
                                    return serverSaveGame;
                                },
                                localCachedSaveGame => {
                                    // Ties go to the local save, which takes the server's Version
                                    // so it is not behind the server's numbering.
                                    if (localCachedSaveGame.CompareTo(serverSaveGame) <= 0) {
                                        var version = serverSaveGame.Version.Get();
                                        Logger.Verbose("Using Local SaveGame because it was better than server's; updating to version " + version);
                                        localCachedSaveGame.Version.Set(version);
                                        return localCachedSaveGame;
                                    }
                                    Logger.Verbose("Using Server's SaveGame because it is better than locally cached SaveGame.");
                                    reloadGame = true;
                                    return serverSaveGame;
                                })
                    );
                })
            .Finally(
                exceptionalUser => exceptionalUser.Or(() => {
                    return mEncryptedCache.Get<SaveData.UserData>(this, SavePrefix + facebookId);
                })
            )
            .ThenAsync(usr => BecomeUser(facebookId, usr, true, reloadGame))
            .ThenAsync(() => {
                // Achievements are rebuilt from the save that was just installed.
                GameAchievements.ResetFromSave();
                return Deferred<SaveData.UserData>.Success(CurrentUser.Get());
            })
        ;
    }

    public IPromise SetGameCenterId(string gamecenterId)
    {
        Logger.Notice("SetGameCenterId to " + gamecenterId);
        IsGameCenter = true;
        mGameCenterId = gamecenterId;

        // Registering all Game Center friends' aliases and adding the alias for the current user
        // run together. The GameCenterAliases getter in that call builds mGameCenterAliases before
        // the continuation reads the field directly. Afterwards every friend with a non-null alias
        // contributes its user id to FriendProvider, and then the highscores are updated.
        return Deferred<object>.When(
            GameCenterAliases.Register(this, GameCenterUserDetails.Keys),
            Alias.SendAddAliasRequest(this, "entity", gamecenterId, CurrentSettings.Get().CurrentUserId.Get())
        ).ThenAsync(() => {
            // A set, so two Game Center ids that map to the same user register it once.
            var s = new HashSet<string>();
            Logger.Info("GameCenterUserDetails: " + MiniJSON.Json.Serialize(GameCenterUserDetails.Keys));
            foreach (var key in GameCenterUserDetails.Keys) {
                string somestr = key + " => ";

                string userId;
                if (mGameCenterAliases.Aliases.TryGetValue(key, out userId) && userId != null) {
                    somestr += userId;
                    s.Add(userId);
                }
                Logger.Debug(somestr);
            }
            return FriendProvider.Register(this, s).ThenAsync(() => {
                return LeaderboardExtension.UpdateAllHighscore(this);
            });
        });
    }

    ///
    /// Local Settings
    ///     
    public void SaveLocalSettings()
    {
        var ls = CurrentSettings.Get();
        // Stored under the settings' own EntityId.
        mEncryptedCache.Set(this, ls.EntityId.Get(), ls);
    }

    public void UseDeviceId()
    {
        Logger.Notice("Using DeviceId from now on");
        IsFacebook = false;
        // CurrentUserId must change before the load and before CurrentUser.Set, whose setter saves
        // under the current id. A missing cache entry yields null.
        CurrentSettings.Get().CurrentUserId.Value = DeviceIdentifier;
        var save = mEncryptedCache.Get<SaveData.UserData>(this, SavePrefix + CurrentSettings.Get().CurrentUserId.Get()).Match(ex => (SaveData.UserData)null, a => a);
        CurrentUser.Set(save);
    }

    public IPromise BecomeUser(string userId, IDictionary<string, object> saveFile, bool isFacebook, bool reloadGame = true)
    {
        // Installs the given save as the current user, then runs the id, friend and alias requests
        // and either reloads the game or calls the cancel hook.
        Logger.Debug("Becoming User: Id=" + userId + " facebook=" + isFacebook + " reloadGame=" + reloadGame);

        IsFacebook = isFacebook;

        // Must come before CurrentUser.Set, whose setter saves under CurrentUserId.
        CurrentSettings.Get().CurrentUserId.Value = userId;
        CurrentUser.Set(new SaveData.UserData(userId, saveFile));
        var usr = CurrentUser.Get();


        if (IsFacebook) {
            // Becoming a Facebook user writes null to the save keyed by the device id.
            SaveUser(DeviceIdentifier, null, true);
        }

        IList<IPromise> promises = new List<IPromise>();

        IPromise promiseShortSwrveId;
        // The short id is requested only when missing. A failed request is logged and leaves it
        // empty, and the chain still continues.
        if (string.IsNullOrEmpty(usr.ShortSwrveID.Get())) {
            var InsertSwrveIDAssociation = Taldavex.Requests.Entity.UniqueId.SendAssociateIdRequest(this, usr.LongSwrveID.Get())
                .Then(res => {
                    usr.ShortSwrveID.Set(res.Result.ThrowOrExtract().Id);
                })
                .Catch(ex => {
                    Logger.Debug(ex.ToString());
                });
            promiseShortSwrveId = InsertSwrveIDAssociation;
        } else {
            promiseShortSwrveId = Deferred<object>.Success(null);
        }
        var syncSwrveID = promiseShortSwrveId.Then(() => {
            var longSwrveID = usr.LongSwrveID.Get();
            usr.LongSwrveID.Set(longSwrveID);

            var settings = CurrentSettings.Get();

            // The analytics user is switched only when the long id differs from the one last
            // recorded in the settings. For Facebook, the outgoing profile is first flagged
            // "Obsolete".
            if (!longSwrveID.Equals(settings.LastSwrveID.Value)) {
                if (isFacebook) {
                    FenteRaAnalytics.SetUserData(new Dictionary<string, object> {
                        {"Obsolete", "Y"}
                    });
                }
                SwrveWrapper.SwitchUser(longSwrveID);
            }
            FenteRaAnalytics.SetUserData(new Dictionary<string, object> {
                {"ShortSwrveID", "ID: " + usr.ShortSwrveID.Get()}
            });
            FenteRaAnalytics.SetUserData(new Dictionary<string, object> {
                {"LongSwrveID", longSwrveID}
            });

            // Recorded and stored through CurrentSettings.Set, so the next call compares against
            // it.
            settings.LastSwrveID.Set(longSwrveID);
            CurrentSettings.Set(settings);
        });
        promises.Add(syncSwrveID);

        if (isFacebook) {
            promises.Add(FriendProvider.Register(this, FacebookUserDetails.Keys).ThenAsync(() => {
                return LeaderboardExtension.UpdateAllHighscore(this);
            }));
        }

        if (IsGameCenter) {
            // Not added to promises, so its result does not hold back the returned promise.
            Alias.SendAddAliasRequest(this, "entity", mGameCenterId, CurrentSettings.Get().CurrentUserId.Get())
                .Catch()
                .Done(this)
            ;
        }

        var promise = Deferred<object>.When(promises.ToArray());
        // With no reload wanted, or before the game has loaded, only the OnUserResetCanceled hook
        // runs. Otherwise game data, navigation and markets are reset and the AppInit scene is
        // loaded.
        if (!reloadGame || !GameLoaded) {
            return promise.Then(OnUserResetCanceled);
        } else {
            return promise.ThenAsync(() => {
                Logger.Notice("Going back to AppInit from BecomeUser as Id=" + userId + " facebook=" + isFacebook);
                GameData.Instance.Reset();
                NavigationController.Reset();
                NavigationController.CurrentCase = null;
                MarketController.DestroyMarkets();
                return Scenes.AppInit.LoadLevel();
            });
        }
    }

    /// <summary>
    /// Does nothing by default; other code may assign a different action.
    /// </summary>
    public System.Action OnUserResetCanceled = () => {
    };

    public List<T> GetFriends<T>(Func<string, UserDetail, SaveData.FriendData, T> conversion, IComparer<T> sortComparison)
    {
        // Builds rows only for platform friends who also have an entry in the current user's
        // Friends. Game Center friends are matched through their alias, while Facebook friend keys
        // are used directly as user ids. The rows are then sorted with the given comparer.
        var frnds = new List<T>();
        
        var frndIds = CurrentUser.Get().Friends;

        // Cleared so it holds only the mappings found by this call.
        mUserFromGCID.Clear();

        object someobject;
        if (IsGameCenter) {
            foreach (var detail in GameCenterUserDetails) {
                string str = "GameCenterFriend " + detail.Key + " => ";
                string userId;
                if (mGameCenterAliases.Aliases.TryGetValue(detail.Key, out userId)) {
                    // An alias that maps to null is skipped, just like an id that has no friend
                    // data.
                    if (userId == null) {
                        continue;
                    }
                    str += " => " + userId;
                    if (frndIds.TryGetValue(userId, out someobject)) {
                        frnds.Add(conversion(userId, detail.Value, someobject as SaveData.FriendData));
                        mUserFromGCID[userId] = detail.Value;
                    }
                }
                Logger.Silly(str);
            }
        }
        if (IsFacebook) {
            foreach (var detail in FacebookUserDetails) {
                if (frndIds.TryGetValue(detail.Key, out someobject)) {
                    frnds.Add(conversion(detail.Key, detail.Value, someobject as SaveData.FriendData));
                }
            }
        }
        frnds.Sort(sortComparison);
        return frnds;
    }

    public static void RefreshNotifications(Action onNotificationsRefreshed = null)
    {
        // A resolved placeholder stays until the combined promise is assigned at the end.
        TaldavexSingleton.Context.NotificationsP = Deferred<object>.Success(null);
        var ctx = TaldavexSingleton.Context;
        var usr = ctx.CurrentUser.Get();

        List<IPromise> promises = new List<IPromise>(3);

        var results = new Dictionary<KeyValuePair<string, string>, List<NotificationResponse>>();
        var longSwrveID = usr.LongSwrveID.Get();
        // Each key is the notification owner and each value is the account used for the request.
        // Facebook users add their current id. With long id "L" and Facebook id "F", the pairs are
        // ("all","L"), ("L","L") and ("F","F").
        Dictionary<string, string> userWhoseNotificationsAreRetreived = new Dictionary<string, string>
        {
            { "all", longSwrveID },
            { longSwrveID, longSwrveID }
        };
        if (ctx.IsFacebook) {
            var currentDeviceId = ctx.CurrentSettings.Get().CurrentUserId.Get();
            userWhoseNotificationsAreRetreived[currentDeviceId] = currentDeviceId;
        }

        foreach (var user in userWhoseNotificationsAreRetreived) {

            var notifUserId = user.Key;
            var realUserId = user.Value;

            var acceptedNotifications = usr.GetNotificationsProcessed(notifUserId);
            var p = Taldavex.Requests.User.Notifications.SendGetFilteredNotificationsRequest(ctx, realUserId, notifUserId, 0)
                .ThenAsync(res => {
                    var resultJsonDict = res.Result.ThrowOrExtract();
                    var json_notifications = resultJsonDict["notifications"];
                    // The server's list may arrive already parsed or as a JSON string.
                    var jsons = json_notifications as List<object> ?? MiniJSON.Json.Deserialize(json_notifications as string) as List<object>;
                    var notifications = new List<NotificationResponse>();
                    foreach (var json in jsons) {
                        try {
                            var jsonDict = (Dictionary<string, object>)json;
                            if (!jsonDict.ContainsKey("Content")) { // content is now mandatory
                                jsonDict["Content"] = string.Empty;
                            }
                            var notif = NotificationResponse.ParseJson(jsonDict);

                            // Notifications already processed locally are left out of the results.
                            if (acceptedNotifications.Contains(notif.Id)) {
                                continue;
                            }
                            notifications.Add(notif);
                        }
                        catch (Exception ex) {
                            ctx.Logger.Exception(ex);
                        }
                    }
                    results.Add(new KeyValuePair<string, string>(notifUserId, realUserId), notifications);
                    if (acceptedNotifications.Count == 0) {
                        return Deferred<object>.Success(null);
                    }
                    // For ("L","L") the accepted ids are deleted, while for ("all","L") they are
                    // only marked ignored for this account.
                    if (notifUserId == realUserId) { // : all notif are in their own account, so we can remove them if accepted
                        return Taldavex.Requests.User.Notifications.SendDeleteNotificationsRequest(ctx, realUserId, notifUserId, acceptedNotifications);
                    }
                    
                    return Taldavex.Requests.User.Notifications.SendIgnoreNotificationsRequest(ctx, realUserId, notifUserId, acceptedNotifications);
                })
                .Then(() => {
                    // The local processed ids are cleared only after the server call resolves,
                    // using an array copy of the set.
                    usr.RemoveNotificationsProcessed(notifUserId, new List<string>(acceptedNotifications).ToArray());
                })
                .Catch(ctx.Logger.Exception)
            ;
            promises.Add(p);
        }

        // Notifications are replaced only after every per-account chain is done, and the callback
        // runs after that.
        ctx.NotificationsP = Deferred<object>.When(promises.ToArray()).Then(() => {
            ctx.Notifications = results;
            if (onNotificationsRefreshed != null) {
                onNotificationsRefreshed();
            }
        });

        ctx.Run(ctx.NotificationsP);
    }

    public IPromise Notify(string type1, string type2, params string[] targets)
    {
        // Sends the targets from the current user in chunks of at most 20. For example, 45 targets
        // go as 20, 20 and 5 in three requests, and an empty list sends none. Each chunk's failure
        // is logged.
        IList<IPromise> promises = new List<IPromise>();

        var i = 0;
        const int MaxChunkSize = 20;
        while (i < targets.Length) {
            List<string> ids = new List<string>();
            do {
                ids.Add(targets[i]);
                i++;
            } while (ids.Count < MaxChunkSize && i < targets.Length);

            promises.Add(
                Taldavex.Requests.User.Notifications.SendNotificationRequest(this, CurrentSettings.Get().CurrentUserId.Get(), ids, 0, type1, type2, new Dictionary<string, object> { })
                .Catch(Logger.Exception)
            );
        }

        return Deferred<object>.When(promises.ToArray());
    }
}
