/*
 * Holds one shared player state: coins, gems, energy and its recharge timer, high score, owned and
 * equipped store items, inbox state and a few PlayerPrefs flags. Load picks the starting state:
 * defaults before the tutorial is seen, otherwise the local save, the server save or a merge of
 * both. Save writes nothing until Load has set isLoaded. The currency, energy, score, inbox and
 * store-item setters clamp or dedupe their input and call Save, which timestamps ToDictionary's
 * snapshot, writes it locally under GetMIN() and marks the data dirty, then raise the matching
 * event where one exists. Synchronize sends the stored save to the platform, and Initialize makes
 * sure a persistent PlayerEnergyRefiller drives recharge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Altitude.Game;

namespace M3
{
    /// <summary>
    /// Singleton storing player data, equipped items, scores.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Key names shared by ToDictionary and LoadDictionary. Renaming one makes existing local
        /// and server saves lose that value, which then falls back to its default on load.
        /// </summary>
        private class SaveKey
        {
            public static string Coins = "coins";
            public static string Gems = "gems";
            public static string Energy = "energy";
            public static string IsRechargingEnergy = "isRechargingEnergy";
            public static string EnergyRechargeStartTime = "energyRechargeStartTime";
            public static string StoreItemsOwned = "itemsOwned";
            public static string StoreItemsEquipped = "itemsEquipped";
            public static string LastSaveTime = "lastSaveTime";
            public static string HighScore = "highScore";
            /// <summary>
            /// Written on every save but read only by SynchronizeIfCached, which uses the value
            /// from the last local save to decide whether the server may be behind.
            /// </summary>
            public static string IsBadSession = "isBadSession";
            public static string LastInboxTimestamp = "lastInboxTimestamp";
            public static string HasSeenInbox = "hasSeenInbox";
        }
        
        /// <summary>
        /// Outcome passed to Load's callback. Failure and SessionExpired come only from the
        /// platform request, never from the tutorial or SkipGates paths.
        /// </summary>
        public enum LoadResponse
        {
            Success,
            Failure,
            SessionExpired
        }

        public event Action OnCoinsChanged = null;
        public event Action OnEnergyChanged = null;
        public event Action OnGemsChanged = null;
        public event Action OnStoreItemEquipped = null;
        public event Action OnStoreItemUnequipped = null;
        public event Action OnHighScoreChanged = null;

        /// <summary>
        /// Created lazily by GetInstance. Destroy clears it, so the next GetInstance builds a fresh
        /// Player that rereads PlayerPrefs and starts unloaded.
        /// </summary>
        private static Player instance = null;

        public bool gatesChecked = false;
        
        /// <summary>
        /// SecureInt converts to and from int, so these compare and add as plain values.
        /// </summary>
        private SecureInt coins = 0;
        private SecureInt energy = 0;
        private SecureInt gems = 0;
        private SecureInt highScore = 0;
        /// <summary>
        /// True means nothing unread, so a save without inbox data shows nothing new;
        /// CheckForNotifications sets it false when a newer notification arrives.
        /// </summary>
        private bool hasSeenInbox = true;

        /// <summary>
        /// GetTimestamp value at which the current recharge interval began; PlayerEnergyRefiller
        /// measures elapsed time from it. It is stored in saves as a string.
        /// </summary>
        private long energyRechargeStartTime;
        private bool isRechargingEnergy = false;

        /// <summary>
        /// Passed to every SaveMgr call and platform request in this class. It is kept in
        /// PlayerPrefs and reads as an empty string when unset.
        /// </summary>
        private string mobileIdentificationNumber = null;

        private bool isValidated = false;
        
        private bool hasSeenTutorial = false;
        private bool hasSeenInboxTutorial = false;
        
        /// <summary>
        /// Rebuilt from server data by each successful CheckForNotifications and never written to
        /// the save.
        /// </summary>
        private List<PlatformNotification> notifications = new List<PlatformNotification>();
        
        private List<string> storeItemsOwned = new List<string>();
        private Dictionary<int, string> storeItemsEquipped = new Dictionary<int, string>();

        /// <summary>
        /// Set when Load filled in defaults before the tutorial was seen. The next server-backed
        /// Load merges local coins and high score into the chosen save, then clears it.
        /// </summary>
        private bool isTutorialDataLoaded = false;
        
        // Gate 1 //////////////////////
        private long lastSaveTime = 0;
        /// <summary>
        /// Not saved, so it is 0 for every new Player and NeedsSubcheck reports due until
        /// UpdateLastSubcheckTime runs.
        /// </summary>
        private long lastSubcheckTime = 0;
        private string lastInboxTimestamp = null;
        private bool isLoaded = false;       // was there a response from the server
        private bool isBadSession = false;   // was there a session expired response from server
        private bool hasLostConnection = false; // was the player ever disconnected
        ////////////////////////////////

        // holds a reference to the dictionary passed to the save function,
        // so that we always update the data for a given save which is done when quitting
        private Dictionary<string, object> outDict = new Dictionary<string, object>();
        /// <summary>
        /// Set by every Save that writes. Cleared by a Synchronize whose game data succeeded, or by
        /// any Synchronize under SkipGates.
        /// </summary>
        private bool isSyncDirty;
        
        /// <summary>
        /// Only PlayerPrefs flags are read here. Currencies and items keep their field defaults
        /// until Load runs.
        /// </summary>
        public Player()
        {
            LoadPlayerPrefs();
            SaveMgr.isDebug = PlayerConfig.DebugSaves;
        }

        public static Player GetInstance()
        {
            if (instance == null)
            {
                instance = new Player();
            }
            return instance;
        }
        
        public static void Destroy()
        {
            instance = null;
        }
        
        /// <summary>
        /// Fills player state and reports through callback, asynchronously when the platform
        /// request runs. Until it reports Success, setters change memory only, because Save is a
        /// no-op while isLoaded is false.
        /// </summary>
        public void Load(Action<LoadResponse> callback)
        {
            // if the tutorial has not been seen yet, load the defaults and mark them as tutorial data,
            // so that the next load can merge them with any existing save data
            if (!hasSeenTutorial)
            {
                LoadDefaults();
                isLoaded = true;
                isTutorialDataLoaded = true;
                
                if (callback != null)
                    callback(LoadResponse.Success);
                
                return;
            }
            
            
            Action<IDictionary> onAPIGetSuccess = delegate (IDictionary serverGameData)
            {
                // The local save is read inside the callback, so it includes any Save made while
                // the request was in flight.
                IDictionary localGameData = SaveMgr.Load(GetMIN());

                if (serverGameData != null)
                {
                    // A save without LastSaveTime parses as 0, which the branches below treat as
                    // never saved by the server.
                    long serverLastSaveTime = long.Parse(
                        SaveUtil.Get(serverGameData, SaveKey.LastSaveTime, "0")
                    );
                    
                    long localLastSaveTime = localGameData != null ? 
                        long.Parse(SaveUtil.Get(localGameData, SaveKey.LastSaveTime, "0"))
                        : 0;
                    
                    // is this player loading the tutorial data? if they are,
                    // then we do not want to clobber a player's play
                    // by overwriting their data on a new install
                    if (isTutorialDataLoaded)
                    {
                        // get the local coins so we can append some tutorial coins
                        // get the local highscore so it is not lost
                        int localCoins = SaveUtil.Get(localGameData, SaveKey.Coins, 0);
                        // Example: tutorial play saved 120 coins locally and the server last saved
                        // 300. The server save loads and coins end at 420. Had the server never
                        // saved, the local 120 would load as they are and nothing would be added.
                        int localHighScore = SaveUtil.Get(localGameData, SaveKey.HighScore, 0);

                        // if the server has never saved, use the local data, otherwise the server data
                        LoadDictionary(serverLastSaveTime == 0 ? localGameData : serverGameData);
                        
                        // see above comments
                        if(localHighScore > highScore)
                            highScore = localHighScore;
                        
                        // save off the tutorial coins; a local save loaded above holds them already
                        if (serverLastSaveTime != 0)
                            coins = coins + localCoins;
                        
                        // we're done gathering the tutorial data, so we can do normal loads
                        isTutorialDataLoaded = false;
                    }
                    else if (localLastSaveTime > serverLastSaveTime)
                    {
                        // Reached only when the local save is strictly newer; equal timestamps
                        // fall through to the server save.
                        LoadDictionary(localGameData);
                        Util.Log("Using local save because it is newer.");
                    }
                    else
                    {
                        LoadDictionary(serverGameData);
                        Util.Log("Using server save because it is newer.");
                    }
                    
                    
                }
                else
                {
                    // With no server data, the local save is loaded alone.
                    LoadDictionary(localGameData);
                }

                // Initialize and isLoaded follow the load on this path, so no Save can run before
                // the fields hold loaded data.
                Initialize();
                isLoaded = true;
                
                if (callback != null)
                    callback(LoadResponse.Success);
            };
            
            // Failure and session expiry change no fields and leave isLoaded as it was.
            Action onAPIGetFailure = delegate()
            {
                if (callback != null)
                    callback(LoadResponse.Failure);
            };
            
            Action onAPIGetSessionExpired = delegate()
            {
                if (callback != null)
                    callback(LoadResponse.SessionExpired);
            };
            
            // Uses only the local save and completes synchronously, without contacting the
            // platform.
            if (PlatformConfig.SkipGates)
            {
                LoadDictionary(SaveMgr.Load(GetMIN()));
                Initialize();
                isLoaded = true;
                
                if (callback != null)
                    callback(LoadResponse.Success);
            }
            else
            {
                AltitudePlatformMgr.Instance.ApiGetPlayer(
                    GetMIN(),
                    onAPIGetSuccess,
                    onAPIGetFailure,
                    onAPIGetSessionExpired
                );
            }
        }

        /// <summary>
        /// Sends the data as stored locally, not the in-memory fields. Since each persisting setter
        /// has already called Save, they normally match.
        /// </summary>
        public void Synchronize(Action<bool> callback)
        {
            if (PlatformConfig.SkipGates)
            {
                isSyncDirty = false;
                
                if (callback != null)
                    callback(true);
            }
            else
            {
                // Both payloads are captured before the request starts; the completion handler
                // only interprets the response.
                string gameData = SaveMgr.DictionaryToJSON(SaveMgr.Load(GetMIN()));
                string auditLog = Game.GetAuditMgr().GetData();

                Action<AltitudePlatformMgr.SyncResponse> onAPISyncCompleted = delegate(
                    AltitudePlatformMgr.SyncResponse response
                )
                {
                    // SyncResponse is treated as bit flags, so game data and audit log succeed
                    // independently. Example: a response with only AuditLogSuccess set flushes the
                    // audit log, reports false and leaves isSyncDirty set.
                    bool isSuccessfulGameSave = (response & AltitudePlatformMgr.SyncResponse.GameDataSuccess) > 0;
                    // A null audit log counts as delivered, so Flush still runs.
                    bool isSuccessfulAudit = auditLog == null || (response & AltitudePlatformMgr.SyncResponse.AuditLogSuccess) > 0;
                    
                    bool isSuccess = isSuccessfulGameSave;
                    
                    if (isSuccess)
                        isSyncDirty = false;
                    
                    if (isSuccessfulAudit)
                        Game.GetAuditMgr().Flush();
                    
                    if (callback != null)
                    {
                        callback(isSuccess);
                    }
                };
                
                AltitudePlatformMgr.Instance.ApiSynchronize(
                    GetMIN(),
                    gameData,
                    auditLog,
                    onAPISyncCompleted
                );
            }
        }

        /// <summary>
        /// Pushes the local save only when the last local save was flagged as a bad session, a MIN
        /// exists and that save is newer than the server's. Every other case reports true without a
        /// sync, except a failed fetch, which reports false.
        /// </summary>
        public void SynchronizeIfCached(Action<bool> callback)
        {
            if (PlatformConfig.SkipGates)
            {
                if (callback != null)
                    callback(true);
                
                return;
            }
            
            // first check the local save data, because we're going to conditionally do a format check
            IDictionary localGameData = SaveMgr.Load(GetMIN());
            // The flag as of the last local save.
            bool localIsBadSession = SaveUtil.Get(localGameData, SaveKey.IsBadSession, false);
            string mobileIdentificationNumber = GetMIN();
            
            // Example: if the last local save had IsBadSession false, true is reported at once. If
            // it is true and the MIN is non-empty, the server save is fetched and compared.
            if (!localIsBadSession || mobileIdentificationNumber == null || mobileIdentificationNumber.Length == 0 )
            {
                // if either 1) it's not a bad session (we are connected)
                // or 2) there is no min (brand new install)
                // never mind, we don't need to verify we're up to date
                if (callback != null)
                    callback(true);
                
                return;
            }
            
            Action<IDictionary> onAPIGetSuccess = delegate (IDictionary serverGameData)
            {
                // Same comparison as Load: only a strictly newer local save triggers Synchronize,
                // and its result goes to the same callback.
                long serverLastSaveTime = long.Parse(
                    SaveUtil.Get(serverGameData, SaveKey.LastSaveTime, "0")
                );
                
                long localLastSaveTime = localGameData != null ? 
                    long.Parse(SaveUtil.Get(localGameData, SaveKey.LastSaveTime, "0"))
                    : 0;
                
                // if the local save is newer than the server save...
                if (localLastSaveTime > serverLastSaveTime)
                {
                    // sync the server data with our new playdata
                    Synchronize(callback);
                }
                else if (callback != null)
                {
                    callback(true);
                }
            };
            
            Action onAPIGetFailure = delegate()
            {
                // if the retroactive save fails, then continued retroactive save attempts should then be cancelled
                if (callback != null)
                    callback(false);
            };
            
            Action onAPIGetSessionExpired = delegate()
            {
                // on the off chance that playAPI comes back and we're somehow too out of sync with their servers
                // we shouldn't let this mess up the player, we should continue optimistically, letting syncs fail
               if (callback != null)
                    callback(true);
            };
            
            AltitudePlatformMgr.Instance.ApiGetPlayer(
                GetMIN(),
                onAPIGetSuccess,
                onAPIGetFailure,
                onAPIGetSessionExpired
            );
        }

        /// <summary>
        /// Creates a refiller only when FindObjectOfType finds none. DontDestroyOnLoad keeps it
        /// alive across scene loads, so energy keeps recharging between scenes.
        /// </summary>
        private void Initialize()
        {
            // we might be starting a quest level, so only create the timer if it does not exist
            PlayerEnergyRefiller refiller = GameObject.FindObjectOfType<PlayerEnergyRefiller>();

            if(null == refiller)
            {
                GameObject refillerGameObject = new GameObject("[EnergyRefiller]");
			    GameObject.DontDestroyOnLoad(refillerGameObject);
                refillerGameObject.AddComponent<PlayerEnergyRefiller>();
            }
        }

        private void Save()
        {
            // if this is true, we overwrite the server data with "empty" data, so don't allow saves on defaults
            if (!isLoaded)
                return;
            
            // Stamped before ToDictionary so the written save carries it; Load and
            // SynchronizeIfCached compare this value with the server's.
            lastSaveTime = Util.GetTimestamp();
            SaveMgr.Save(ToDictionary(), GetMIN());
            isSyncDirty = true;
        }

        private void LoadPlayerPrefs()
        {
            // PlayerPrefs has no bool type, so flags are stored as 0/1 ints and a missing key
            // reads as false.
            hasSeenTutorial = PlayerPrefs.GetInt(PrefsTypes.HasSeenTutorial, 0) != 0;
            hasSeenInboxTutorial = PlayerPrefs.GetInt(PrefsTypes.HasSeenInboxTutorial, 0) != 0;

            isValidated = PlayerPrefs.GetInt(PrefsTypes.IsValidated, 0) != 0;
            mobileIdentificationNumber = PlayerPrefs.GetString(PrefsTypes.MobileIdentificationNumber, string.Empty);
        }

        /// <summary>
        /// Resets currencies and the energy timer, then adds each default store item to owned and
        /// equips it in its doll part slot. A later default for the same slot replaces an earlier
        /// one. The owned list is appended to, not cleared.
        /// </summary>
        private void LoadDefaults()
        {
            coins = PlayerConfig.StartingCoins;
            gems = PlayerConfig.StartingGems;
            energy = PlayerConfig.StartingEnergy;
            isRechargingEnergy = false;
            energyRechargeStartTime = Util.GetTimestamp();
            lastSaveTime = 0;
            lastInboxTimestamp = null;
            hasSeenInbox = true;
            
            DollConfig dollConfig = DollConfig.GetInstance();
            List<StoreItem> items = StoreConfig.GetInstance().items;

            foreach (StoreItem item in items)
            {
                if (!item.isDefault)
                    continue;

                storeItemsOwned.Add(item.id);
                
                // We're given the part option, but we want to know what the doll part id is.
                int equipmentSlot = dollConfig.GetPartOption(item.dollPartOptionID).dollPartID;
                storeItemsEquipped[equipmentSlot] = item.id;
            }
        }

        /// <summary>
        /// Reads each value from dict with the configured starting values as fallback, so a partial
        /// or older save still yields a full state. It is used both for server and for local saves.
        /// </summary>
        private void LoadDictionary(IDictionary dict)
        {
            // collect the default data
            // we use these later as backups if items were not specified
            // these will things like crayons, which don't get serialized data on creation
            // but must be returned if a player happens to call save too early
            DollConfig dollConfig = DollConfig.GetInstance();
            List<StoreItem> items = StoreConfig.GetInstance().items;
            
            // Built as object lists and string-keyed maps, the shape the loops below read: string
            // slot keys go through Int32.Parse and values are cast or ToString'd. That lets them
            // serve directly as the Get fallbacks.
            List<object> defaultStoreItemsOwned = new List<object>();
            Dictionary<string, object> defaultStoreItemsEquipped = new Dictionary<string, object>();

            foreach (StoreItem item in items)
            {
                if (!item.isDefault)
                    continue;

                defaultStoreItemsOwned.Add(item.id);
                
                // We're given the part option, but we want to know what the doll part id is.
                int equipmentSlot = dollConfig.GetPartOption(item.dollPartOptionID).dollPartID;
                defaultStoreItemsEquipped[equipmentSlot.ToString()] = item.id;
            }

            // ok, load the data and use the defaults if the values are missing
            // NOTE: it cannot defer the load to LoadDefaults because of the PlayerPrefs inits
            coins = SaveUtil.Get(dict, SaveKey.Coins, PlayerConfig.StartingCoins);
            gems = SaveUtil.Get(dict, SaveKey.Gems, PlayerConfig.StartingGems);
            energy = SaveUtil.Get(dict, SaveKey.Energy, PlayerConfig.StartingEnergy);
            isRechargingEnergy = SaveUtil.Get(dict, SaveKey.IsRechargingEnergy, false);
            // Saved as a string. A missing value starts the recharge interval from now.
            energyRechargeStartTime = long.Parse(
                SaveUtil.Get(dict, SaveKey.EnergyRechargeStartTime, Util.GetTimestamp().ToString())
            );
            
            lastSaveTime = long.Parse(
                SaveUtil.Get(dict, SaveKey.LastSaveTime, "0")
            );
            
            lastInboxTimestamp = SaveUtil.Get<string>(dict, SaveKey.LastInboxTimestamp, null);
            hasSeenInbox = SaveUtil.Get<bool>(dict, SaveKey.HasSeenInbox, true);
            
            highScore = SaveUtil.Get(dict, SaveKey.HighScore, 0);
            
            List<object> savedStoreItemsOwned = SaveUtil.Get(dict, SaveKey.StoreItemsOwned, defaultStoreItemsOwned);

            if (savedStoreItemsOwned == null)
                savedStoreItemsOwned = defaultStoreItemsOwned;

            // Walks backwards, so the owned list ends up in reverse of the saved order. It is
            // appended to, not cleared; items already owned are not added again.
            for (int i = savedStoreItemsOwned.Count - 1; i >= 0; --i)
            {
                if (!OwnsStoreItem((string)savedStoreItemsOwned[i]))
                    storeItemsOwned.Add((string)savedStoreItemsOwned[i]);
            }
            

            Dictionary<string, object> savedStoreItemsEquipped = SaveUtil.Get(dict, SaveKey.StoreItemsEquipped, defaultStoreItemsEquipped);

            if (savedStoreItemsEquipped == null)
                savedStoreItemsEquipped = defaultStoreItemsEquipped;

            // Only slots present in the saved map are written; slots absent from it keep what
            // storeItemsEquipped already holds.
            foreach (KeyValuePair<string, object> kvp in savedStoreItemsEquipped)
            {
                int equipmentSlot = Int32.Parse(kvp.Key);
                string itemValue = kvp.Value != null ? kvp.Value.ToString() : null;

                // Equipping requires ownership, so an id not in the owned list is cleared to null
                // first.
                if (itemValue != null && !OwnsStoreItem(itemValue))
                    itemValue = null;
                
                // we can only assign default items to unequippable slots
                // if a default is missing for a given part, the value is ignored
                bool isUnequippable = DollConfig.GetInstance().GetPart(equipmentSlot).isRemovable;

                if (!isUnequippable && itemValue == null && defaultStoreItemsEquipped.ContainsKey(kvp.Key))
                    itemValue = defaultStoreItemsEquipped[kvp.Key].ToString();

                storeItemsEquipped[equipmentSlot] = itemValue;
            }
        }

        /// <summary>
        /// Overwrites the same outDict on every call and stores the live owned list and equipped
        /// dictionary by reference. Timestamps go in as strings to match the long.Parse calls in
        /// LoadDictionary.
        /// </summary>
        private IDictionary ToDictionary()
        {
            outDict[SaveKey.Coins] = coins.Get();
            outDict[SaveKey.Gems] = gems.Get();
            outDict[SaveKey.Energy] = energy.Get();
            outDict[SaveKey.HighScore] = highScore.Get();
            outDict[SaveKey.IsRechargingEnergy] = isRechargingEnergy;
            outDict[SaveKey.EnergyRechargeStartTime] = energyRechargeStartTime.ToString();
            outDict[SaveKey.StoreItemsOwned] = storeItemsOwned;
            outDict[SaveKey.StoreItemsEquipped] = storeItemsEquipped;
            outDict[SaveKey.LastSaveTime] = lastSaveTime.ToString();
            outDict[SaveKey.IsBadSession] = isBadSession;
            outDict[SaveKey.LastInboxTimestamp] = lastInboxTimestamp;
            outDict[SaveKey.HasSeenInbox] = hasSeenInbox;

            

            return outDict;
        }

        public bool GetIsSyncDirty()
        {
            return isSyncDirty;
        }

        public int GetHighScore()
        {
            return highScore;
        }

        /// <summary>
        /// Lower values are ignored. An equal value still saves and raises OnHighScoreChanged.
        /// </summary>
        public void SetHighScore(int value)
        {
            if (value < highScore)
                return;
            
            highScore = value;
            Save();

            if (OnHighScoreChanged != null)
                OnHighScoreChanged();
        }
        
        public long GetLastSubcheckTime()
        {
            return lastSubcheckTime;
        }
        
        public void UpdateLastSubcheckTime()
        {
            lastSubcheckTime = Util.GetTimestamp();
        }
        
        /// <summary>
        /// Compares elapsed GetTimestamp units with SubcheckInterval. While lastSubcheckTime is 0,
        /// the elapsed value is the whole current timestamp, so it reports true unless the interval
        /// exceeds it.
        /// </summary>
        public bool NeedsSubcheck
        {
            get
            {
                long currentTime = Util.GetTimestamp();
                long needsSubcheckTime = PlatformConfig.SubcheckInterval;
                
                return (currentTime - lastSubcheckTime) >= needsSubcheckTime;
            }
        }
        
        public bool GetIsBadSession()
        {
            return isBadSession;
        }
        
        /// <summary>
        /// Not saved here. The value reaches storage with the next Save through ToDictionary.
        /// </summary>
        public void SetIsBadSession(bool value)
        {
            isBadSession = value;
        }

        public bool GetHasLostConnection()
        {
            return hasLostConnection;
        }

        public void SetHasLostConnection(bool value)
        {
            hasLostConnection = value;
        }

        public bool GetIsTutorialLoaded()
        {
            return isTutorialDataLoaded;
        }

        public bool GetIsLoaded()
        {
            return isLoaded;
        }
        
        public int GetGems()
        {
            return gems;
        }
        
        /// <summary>
        /// Non-positive amounts are ignored, so this never lowers gems; SetGems does that.
        /// </summary>
        public void AddGems(int amount)
        {
            if (amount <= 0)
                return;
            
            SetGems(gems + amount);
        }
        
        /// <summary>
        /// Clamps at 0 from below and skips both the save and the event when nothing changes.
        /// Example: SetGems(-5) with 0 gems does nothing.
        /// </summary>
        public void SetGems(int value)
        {
            value = Mathf.Max(value, 0);
            
            if (value == gems)
                return;
            
            gems = value;
            Save();

            if (OnGemsChanged != null)
                OnGemsChanged();
        }
        
        public int GetCoins()
        {
            return coins;
        }

        public void AddCoins(int amount)
        {
            if (amount <= 0)
                return;

            SetCoins(coins + amount);
        }

        /// <summary>
        /// Example: removing 30 from 20 coins ends at 0 through SetCoins' clamp. CanAfford is the
        /// check for having enough.
        /// </summary>
        public void RemoveCoins(int amount)
        {
            if (amount <= 0)
                return;

            SetCoins(coins - amount);
        }

        public void SetCoins(int value)
        {
            value = Mathf.Max(value, 0);
            
            if (value == coins)
                return;
            
            coins = value;
            Save();

            if (OnCoinsChanged != null)
                OnCoinsChanged();
        }

        public int GetEnergy()
        {
            return energy;
        }

        /// <summary>
        /// Clamps to 0..MaxEnergy and manages the recharge timer with it. Example: max 5, energy 3,
        /// SetEnergy(7) stores 5 and stops recharging.
        /// </summary>
        public void SetEnergy(int value)
        {
            int oldEnergy = energy;
            int maxEnergy = PlayerConfig.MaxEnergy;
            
            value = Mathf.Max(Mathf.Min(value, maxEnergy), 0);

            if (value == energy)
                return;

            energy = value;

            // Spending while already recharging keeps the running interval. A gain restarts it
            // from now, which is what happens after each refill PlayerEnergyRefiller grants.
            if (energy < maxEnergy)
            {
                if (!isRechargingEnergy)
                {
                    isRechargingEnergy = true;
                    energyRechargeStartTime = Util.GetTimestamp();
                }
                else if (oldEnergy < energy)
                {
                    energyRechargeStartTime = Util.GetTimestamp();
                }
            }
            else
            {
                // At max, recharge stops. The next drop below max starts a fresh interval.
                isRechargingEnergy = false;
            }

            Save();

            if (OnEnergyChanged != null)
                OnEnergyChanged();
            
            Util.LogDebug("<color={0}><b>Player Energy</b></color> is now {1}",
                LogColor.EnergyReplenished, energy);
        }

        /// <summary>
        /// Cost types not listed are never affordable.
        /// </summary>
        public bool CanAfford( int cost, CostType costType )
        {
            switch( costType )
            {
            case( CostType.Coin   ): return( coins  >= cost );
            case( CostType.Energy ): return( energy >= cost );
            case( CostType.Gem    ): return( gems   >= cost );
            default: return( false );
            }
        }

        public bool GetIsRechargingEnergy()
        {
            return isRechargingEnergy;
        }

        public long GetEnergyRechargeStartTime()
        {
            return energyRechargeStartTime;
        }

        public bool GetIsValidated()
        {
            return isValidated;
        }

        /// <summary>
        /// These flags and the MIN live in PlayerPrefs, not in ToDictionary, so they are never sent
        /// by Synchronize.
        /// </summary>
        public void SetIsValidated(bool value)
        {
            if (value == isValidated)
                return;

            isValidated = value;
            PlayerPrefs.SetInt(PrefsTypes.IsValidated, value ? 1 : 0);
        }

        public bool GetHasSeenTutorial()
        {
            return hasSeenTutorial;
        }

        public void SetHasSeenTutorial(bool value)
        {
            if (value == hasSeenTutorial)
                return;

            hasSeenTutorial = value;
            PlayerPrefs.SetInt(PrefsTypes.HasSeenTutorial, value ? 1 : 0);
        }

        public bool GetHasSeenInboxTutorial()
        {
            return hasSeenInboxTutorial;
        }

        public void SetHasSeenInboxTutorial(bool value)
        {
            if (value == hasSeenInboxTutorial)
                return;

            hasSeenInboxTutorial = value;
            PlayerPrefs.SetInt(PrefsTypes.HasSeenInboxTutorial, value ? 1 : 0);
        }

        public string GetMIN()
        {
            return mobileIdentificationNumber;
        }
        
        /// <summary>
        /// Every SaveMgr call and platform request here passes GetMIN(), so changing it changes the
        /// key all later loads, saves and syncs use.
        /// </summary>
        public void SetMIN(string value)
        {
            if (value == mobileIdentificationNumber)
                return;
            
            mobileIdentificationNumber = value;
            PlayerPrefs.SetString(PrefsTypes.MobileIdentificationNumber, mobileIdentificationNumber);
        }
        
        public bool GetHasSeenInbox()
        {
            return hasSeenInbox;
        }
        
        /// <summary>
        /// Saves but raises no event.
        /// </summary>
        public void SetHasSeenInbox(bool value)
        {
            if (value == hasSeenInbox)
                return;
            
            hasSeenInbox = value;
            Save();
        }

        public bool OwnsStoreItem(string storeItemID)
        {
            return storeItemsOwned.Contains(storeItemID);
        }

        /// <summary>
        /// Duplicates are ignored. Nothing is equipped and no event is raised.
        /// </summary>
        public void GiveStoreItem(string storeItemID)
        {
            if (OwnsStoreItem(storeItemID))
                return;

            storeItemsOwned.Add(storeItemID);
            Save();
        }

        /// <summary>
        /// storeItemID must not be null because Equals is called on it; null slot values simply do
        /// not match.
        /// </summary>
        public bool IsStoreItemEquipped(string storeItemID)
        {
            foreach (string equippedStoreItemID in storeItemsEquipped.Values)
            {
                if (storeItemID.Equals(equippedStoreItemID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unowned items are ignored. Re-equipping the id already in the slot returns before the
        /// save and event. Any int is accepted as a slot.
        /// </summary>
        public void EquipStoreItem(string storeItemID, int equipmentSlot)
        {
            if (!OwnsStoreItem(storeItemID))
                return;
            
            if (storeItemsEquipped.ContainsKey(equipmentSlot))
            {
                // are we equipping the same item?
                // maybe it's a repeat click, whatever, don't waste a save
                if (storeItemsEquipped[equipmentSlot] != null && storeItemsEquipped[equipmentSlot].Equals(storeItemID))
                    return;
            }
            
            storeItemsEquipped[equipmentSlot] = storeItemID;
            Save();

            if (OnStoreItemEquipped != null)
                OnStoreItemEquipped();
        }

        // we remove what's in the equipment slot, but leave it as a null value
        public void UnequipStoreItem(int equipmentSlot)
        {
            // Writes null rather than removing the key, so the slot stays in the saved map and
            // LoadDictionary can restore a default to a non-removable part. The save and event run
            // even when the slot was already empty.
            storeItemsEquipped[equipmentSlot] = null;
            Save();

            if (OnStoreItemUnequipped != null)
                OnStoreItemUnequipped();
        }
        
        public string GetEquippedStoreItem(int equipmentSlot)
        {
            return storeItemsEquipped.ContainsKey(equipmentSlot) ? storeItemsEquipped[equipmentSlot] : null;
        }

        /// <summary>
        /// Includes null entries for unequipped slots.
        /// </summary>
        public string[] GetEquippedStoreItems()
        {
            return storeItemsEquipped.Values.ToArray();
        }

        /// <summary>
        /// Replaces the notification list with the server's and advances lastInboxTimestamp to the
        /// newest timestamp seen. Any notification newer than the stored one marks the inbox unseen
        /// and causes a single save. Example: with T stored and notifications at T and T+1, only
        /// the second counts as new, but both are kept.
        /// </summary>
        public void CheckForNotifications(Action<bool> callback)
        {
            Action<IList<PlatformNotification>> onAPIGetNotificationsSuccess = delegate(IList<PlatformNotification> notificationData)
            {
                if(notificationData == null)
                {
                    if (callback != null)
                        callback(false);
                    
                    return;
                }

                // With no stored timestamp, default(DateTime) is the earliest value, so any later
                // notification counts as new.
                DateTime runningTimestamp = (lastInboxTimestamp != null) ? 
                    Convert.ToDateTime(lastInboxTimestamp) : default(DateTime);

                notifications.Clear();

                bool hasNewNotification = false;
                foreach (PlatformNotification notification in notificationData)
                {
                    DateTime notificationTimestamp = Convert.ToDateTime(notification.timestamp);
                    
                    if (DateTime.Compare(notificationTimestamp, runningTimestamp) > 0)
                    {
                        runningTimestamp = notificationTimestamp;
                        // Keeps the server's string rather than reformatting the parsed DateTime,
                        // so the next Convert.ToDateTime reads it back the same way.
                        lastInboxTimestamp = notification.timestamp;
                        hasSeenInbox = false;
                        hasNewNotification = true;
                    }

                    notifications.Add(notification);
                }

                if (hasNewNotification)
                    Save();

                if(callback != null)
                    callback(true);
            };

            AltitudePlatformMgr.Instance.ApiGetNotifications(
                GetMIN(),
                onAPIGetNotificationsSuccess
            );
        }

        public IList<PlatformNotification> GetNotifications()
        {
            return notifications;
        }
        
        /// <summary>
        /// Changes the in-memory list only. The next successful CheckForNotifications rebuilds it
        /// from server data.
        /// </summary>
        public void RemoveNotification(PlatformNotification notification)
        {
            notifications.Remove(notification);
        }
    }
}
