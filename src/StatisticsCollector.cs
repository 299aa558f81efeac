/*
 * Collects per-day gameplay counters in a nested dictionary, saves them to prefs after every
 * change and uploads them as gzip-compressed statistics requests. It also forwards game, purchase
 * and lifecycle events to Facebook and AppsFlyer. One instance survives scene loads; Awake reads
 * the saved day log, and a coroutine waits for server time before loading or creating the
 * counters, so counters exist only after that. Uploads are attempted on launch and on resume, one
 * request per counter section, and the answer to the last request wipes the saved counters and
 * starts a new day. _sendStatistics stops uploads from overlapping, and _isBusy stops them while
 * AddToStat changes the counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using static Island;
using MiniJSON;
using Newtonsoft.Json;
using SaveManagerNamespace;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Purchasing;

    public class StatisticsCollector : MonoBehaviour
    {
        private static StatisticsCollector _instance;
        private const string Platform="Android";
        private List<IStatisticCollector> _collectors;
        /// <summary>
        /// Counters of the current day, keyed by StatisticType name; each section is a tree of
        /// nested dictionaries with numeric leaves. It stays null until AwakeCoro has loaded or
        /// created it.
        /// </summary>
        private Dictionary<string, object> _currStat;
        /// <summary>
        /// Day values from UnixTime.GetTodayTime that the counters belong to, kept in prefs as a
        /// comma-separated list.
        /// </summary>
        private List<int> _statLog;
        /// <summary>
        /// Depth cursor shared by MergeData's recursion; every caller resets it to 0 before a
        /// merge.
        /// </summary>
        private int _iterator;
        /// <summary>
        /// Set while an upload is in flight. SendStatisticsCallback or an aborted attempt clears
        /// it, so only one upload runs at a time.
        /// </summary>
        private bool _sendStatistics;
        /// <summary>
        /// True while AddToStat edits _currStat; TrySentDataWebRequest drops its attempt while it
        /// is set.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// When set, TrySentDataInvoke marks an upload as started but sends nothing.
        /// </summary>
        private bool _dryRun;

        /// <summary>
        /// Returns the cached instance, else one already in the scene, else a new GameObject named
        /// StatisticsCollector with the component added.
        /// </summary>
        public static StatisticsCollector instance
        {
            get
            {
                if (_instance != null)
                    return _instance;
                _instance = FindObjectOfType<StatisticsCollector>();
                if (_instance != null)
                    return _instance;
                GameObject gameObject = new GameObject
                {
                    name = "StatisticsCollector"
                };
                gameObject.AddComponent<StatisticsCollector>();
                _instance = gameObject.GetComponent<StatisticsCollector>();
                return _instance;
            }
        }

        private bool IsDevelopmentBuild
        {
            get { return Debug.isDebugBuild; }
        }

        public static event Action OnTakeStatistic = delegate { };

        /// <summary>
        /// ReadLog must run before AwakeCoro, which reads _statLog. AddToStat calls made before
        /// AwakeCoro has the server time are dropped, because _currStat is still null.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(instance);

            InitializeCollectors();
            SubscribeOnGameEvents();
            ReadLog();

            StartCoroutine(AwakeCoro());
            
            ActivateFacebook();
            OnlineStatistics onlineStat = GetComponent<OnlineStatistics>();
            if (onlineStat)
            {
                onlineStat.StartSaveStatistics();
            }
        }

        private System.Collections.IEnumerator AwakeCoro()
        {
            yield return StartCoroutine(UnixTime.WaitTimeGet());
            // With no day logged yet, a fresh log starts and no upload is tried; otherwise an
            // upload is attempted right after the counters are loaded or recreated.
            if (_statLog.Count > 0)
            {
                // A last log entry equal to today means the saved counters belong to the current
                // day and are reloaded. Counters of an earlier day that are not yet uploaded are
                // reloaded too, so they are kept until the upload; otherwise a new day starts.
                if (_statLog[_statLog.Count - 1] == UnixTime.instance.GetTodayTime()
                    || !string.IsNullOrEmpty(PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString()))
                {
                    // ReadFromPlayerPrefs adds nothing to _statLog, so the reloaded counters stay
                    // under the last logged day.
                    ReadFromPlayerPrefs();
                }
                else
                {
                    CreateNewStatLog();
                }
                TrySentDataInvoke();
            }
            else
            {
                CreateNewStatLog();
            }
        }

        /// <summary>
        /// Used on resume: waits for server time again before trying an upload.
        /// </summary>
        private System.Collections.IEnumerator WaitTime()
        {
            yield return StartCoroutine(UnixTime.WaitTimeGet());
            TrySentDataInvoke();
        }

        private void InitializeCollectors()
        {
            // Each collector is initialised once, before the game events are subscribed.
            _collectors = new List<IStatisticCollector> { new QuestStatisticCollector(), new SessionStatisticCollector() };
            _collectors.ForEach(collector => collector.Initialize());
        }

        public static void AddToAdsStatistic(int sid, int count, AdsActionType type)
        {
            // Adds count at unityads/level/type/sid and 1 at unityads/level/type/count; for
            // example, level 5 with count 1 raises both leaves by 1.
            var path = new List<string> { User.instance.userLevel.ToString(), type.ToString(), sid.ToString() };
            instance.AddToStat(StatisticType.unityads, count, path);
        }
        
        
        public static void AddToCraftsStatistic(int sid, int fid)
        {
            // Each craft adds 1 to crafts/sid/fid and 1 to crafts/sid/count.
            var path = new List<string> { sid.ToString(), fid.ToString()};
            instance.AddToStat(StatisticType.crafts, 1, path);
        }

        public void AddToStat(StatData data, int count, string sid, bool total = false)
        {
            // The path is item, action, sid, where item is data.Sid for objects and
            // data.Controller for every other type. With total set, the path is just sid and the
            // counters go to the total section.
            var path = new List<string>();
            if (!total)
            {
                path.Add(data.StatType == StatisticType.objects ? data.Sid : data.Controller);
                path.Add(data.Action);
                path.Add(sid);
            }
            else
            {
                path.Add(sid);
            }
            // A CountStat of 0 is written back into the caller's data as 1, so the count leaf then
            // grows by 1 per call.
            if (data.CountStat == 0) data.CountStat = 1;
            StatisticType type = !total ? data.StatType : StatisticType.total;
            AddToStat(type,count,path,data.CountStat);
        }

        // В аргументах функции передаются: тип статистики, число, на которое меняется текущее состояние
        // + оно будет просуммировано с текущим значением, путь до конечного значения
        public void AddToStat(StatisticType type, int value, IList<string> path, int count = 1)
        {
            // The merge runs with _isBusy set so an upload started meanwhile backs off; both
            // returns clear it.
            _isBusy = true;
            string typeName = type.ToString();
            _iterator = 0;

            // Before AwakeCoro has created or loaded the counters, the event is dropped.
            if (_currStat == null)
            {
                _isBusy = false;
                return;
            }
            // Для предотвращения каких-то случаев,которые выпадают из главной цепи работы этого класса
            // проверяем особо трепетно
            if (!_currStat.ContainsKey(typeName))
            {
                // A missing section makes CreateNewStatLog rebuild _currStat with empty sections
                // for every type except total. This discards the current counters and appends
                // today to _statLog.
                CreateNewStatLog();
            }
            // First merge: value is added at the full path.
            _currStat[typeName] = MergeData(_currStat[typeName] as Dictionary<string, object>, value, path);

            if (type != StatisticType.total)
            {
            _iterator = 0;
            // For non-total types the last element is swapped for "count", so a sibling count leaf
            // gathers the count argument. The caller's path list is changed in place.
            string tmp = path[path.Count - 1];
            path[path.Count - 1] = "count";
            _currStat[typeName] = MergeData((Dictionary<string, object>) _currStat[typeName], count, path);

            if (type == StatisticType.objects)
            {
                // For objects the action element is removed and both merges repeat one level
                // higher. Path [item, act, x] with value 3 and count 1 ends with item/act/x +3,
                // item/act/count +1, item/x +3 and item/count +1.
                path.RemoveAt(path.Count - 2);
                _iterator = 0;
                path[path.Count - 1] = tmp;
                _currStat[typeName] = MergeData((Dictionary<string, object>) _currStat[typeName], value, path);
                path[path.Count - 1] = "count";
                _iterator = 0;
                _currStat[typeName] = MergeData((Dictionary<string, object>) _currStat[typeName], count, path);
            }
            }
            // Every completed update is written to prefs at once, day log and counters together.
            PushToPlayerPrefs();
            _isBusy = false;
        }

        /// <summary>
        /// Walks path with _iterator as depth. Every element but the last names a child dictionary,
        /// created when absent; the last names a numeric leaf that is created with value or
        /// increased by it. Example: path [a, b, c] with value 2 on an empty node gives
        /// {a:{b:{c:2}}}, and a second call makes c 4.
        /// </summary>
        private Dictionary<string, object> MergeData(Dictionary<string, object> node, int value,
            IList<string> path)
        {
            //Этот код обходит json структура и в случае если находит место куда надо добавить статистику то делает это, если эта часть отсутствует - то добавляет ее.
            if (path.Count - 1 > _iterator)
            {
                string s = path[_iterator];

                //если в текущем словаре нет нужного объекта в котором произошло событие то добавляет ее
                if (!node.ContainsKey(s))
                {
                    node.Add(path[_iterator], new Dictionary<string, object>());
                }
                _iterator++;

                node[s] = MergeData(node[s] as Dictionary<string, object>, value, path);
            }
            //Нашли, осталось только суммировать
            else if (node.ContainsKey(path[_iterator]))
            {
                // Leaves read back from JSON may hold another numeric type, so the value goes
                // through ToString and int.Parse before the addition.
                int current = int.Parse(node[path[_iterator]].ToString());
                node[path[_iterator]] = current + value;
            }
            //Если не найдено - создаем параметр и добавляем в него указанное число
            else
            {
                node.Add(path[_iterator], value);
            }
            return node;
        }

        public void SendOrderStatistics(PurchaseEventArgs e,IAPBridge.OrderData item, bool successfully)
        {
            // test is "1" in the editor and "0" elsewhere; both booleans go out as strings.
            var obj = new Dictionary<string, object>
            {
                {"test", Convert.ToInt32(Application.isEditor).ToString()},
                {"type", item.type},
                {"pos",item.pos},
                {"sid", item.pos},
                {"cost", e.purchasedProduct.metadata.localizedPrice.ToString()},
                {"currency", e.purchasedProduct.metadata.isoCurrencyCode},
                {"status", Convert.ToInt32(successfully).ToString()},
                {"bonus", item.bonus},
                {"marketId", e.purchasedProduct.definition.storeSpecificId},
                {"platform", Platform}
            };
            // The order details travel as one JSON string in the order field of a request tagged
            // orders/set for this user.
            string jsonValue = JsonConvert.SerializeObject(obj);
            var myParams = new Dictionary<string, string>
            {
                {"ctr", "orders"},
                {"act", "set"},
                {"uID", User.instance.userID},
                {"level", User.instance.userLevel.ToString() },
                {"order", jsonValue}
            };

            WebRequestPost.StartSocketWebRequest(myParams, WebRequestPost.RouteType.Default, null);
            // Only successful purchases are also reported to Facebook and AppsFlyer.
            if (successfully)
                SendStat_LogPurchase(e,item);
        }
        
        #region statistics

        #region inner functions

        /// <summary>
        /// Getting log statistics from prefs
        /// </summary>
        void ReadLog()
        {
            // An empty stored log leaves _statLog empty; otherwise each comma-separated entry is
            // parsed as an int.
            string lines = PrefsManager.GetObj(PrefsTypes.StatisticsLog).ToString();
            _statLog = new List<int>();
            if (lines == string.Empty)
            {
                return;
            }
            string[] lns = lines.Split(',');
            foreach (string s in lns)
            {
                _statLog.Add(int.Parse(s));
            }
        }

        /// <summary>
        /// Checked different metods for starting sending data
        /// </summary>
        void TrySentDataInvoke()
        {
            // A call made while _sendStatistics is set does nothing, so uploads never overlap.
            if (_sendStatistics)
                return;

            _sendStatistics = true;
            // In a dry run the flag stays set, so later calls also send nothing until the flag is
            // cleared.
            if (_dryRun)
                return;

            TrySentDataWebRequest();
        }

        /// <summary>
        /// Creating and sending request by web requests 
        /// </summary>
        void TrySentDataWebRequest()
        {
            bool check = NetworkManager.checkInternetQuick();
            // The attempt is dropped and the flag cleared when offline, while AddToStat is
            // editing, or with no day logged; the next launch or resume tries again.
            if (!check || _isBusy || _statLog.Count <= 0)
            {
                _sendStatistics = false;
                return;
            }

            // The stored counters belong to the last day saved with them.
            string lastSavedDay = PrefsManager.GetObj(PrefsTypes.StatisticsLog).ToString().Split(',').Last();
            // Only the entry matching the last saved day is used, and it carries the whole stored
            // counter set; for example, log "100,101" sends the counters as day 101.
            foreach (int logentry in _statLog)
            {
                if (logentry.ToString() != lastSavedDay)
                    continue;

                // Если данных по статистике нет, то делать нечего
                if (string.IsNullOrEmpty(PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString()))
                    continue;

                string statLog = PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString();

                // Counters are read from prefs rather than _currStat, so what PushToPlayerPrefs
                // last wrote is what gets sent.
                Dictionary<string, object> serverData = Json.Deserialize(statLog) as Dictionary<string, object>;
                if (serverData == null)
                    continue;


                // Формирование запроса на сервера из пачки различных статистик
                List<Dictionary<string, string>> queue = serverData
                    .Select(concreteStatData =>
                    new { concreteStatData, statType = (StatisticType) Enum.Parse(typeof(StatisticType), concreteStatData.Key) })
                    .Select(a => new { statEntry = a, statName = GetStatName(a.statType) })
                    .Select(a=> PackStatisticsToRequest(logentry, a.statEntry.concreteStatData, a.statName)).ToList();
                    
                // Отправка запросов на сервер
                SendQueueToServer(queue);
                // A non-empty queue leaves _sendStatistics set until SendStatisticsCallback clears
                // it.
                if (queue.Count > 0)
                    return;
            }
            // Nothing was queued, so the flag is released for a later attempt.
            _sendStatistics = false;
        }

        private void SendQueueToServer(List<Dictionary<string, string>> queueDataToSend)
        {
            foreach (var request in queueDataToSend)
            {
                // Only the last request gets the callback, so its answer alone triggers the reset
                // of the log and counters.
                if (queueDataToSend.Last() == request)
                {
                    WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Statistics, SendStatisticsCallback);
                }
                else
                {
                    WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.Statistics, null);
                }
            }
        }

        void SendStatisticsCallback(object result)
        {
            var res = (WebRequestPost.WebRequestCallBackResult) result;
            if (string.IsNullOrEmpty(res.ResultString))
            {
                Debug.LogWarning("Answer is empty!");
            }

            // Runs for any answer, even an empty one: all stored days and counters are wiped and a
            // new log starts with today.
            _sendStatistics = false;
            PrefsManager.SetObj(PrefsTypes.StatisticsLog, string.Empty); // Обнуление лога
            PrefsManager.SetObj(PrefsTypes.CurStatLog, string.Empty); // Обнуление статистики
            _statLog.Clear();
            CreateNewStatLog();
        }

        /// <summary>
        /// Возвращает имя конкретной секции статистики
        /// </summary>
        static string GetStatName(StatisticType statType)
        {
            // total, actions and objects all go out under the costs action; any type not listed
            // maps to none.
            switch (statType)
            {
                case StatisticType.total:
                case StatisticType.actions:
                case StatisticType.objects:
                    return "costs";
                case StatisticType.session:
                    return "sessions"; 
                    case StatisticType.crafts:
                    return "crafts";
                    case StatisticType.unityads:
                    return "advertising";
                default:
                    return "none";
            }
        }

        static Dictionary<string, string> PackStatisticsToRequest(int logentry, KeyValuePair<string, object> statData, string actionName)
        {
            // The payload shape is {day: {section: tree}}, with one section per request.
            var jsonStatsToSend = new Dictionary<string, object>
            {
                {
                    logentry.ToString(), new Dictionary<string, object>
                    {
                        {
                            statData.Key, statData.Value
                        }
                    }
                }
            };
            string str = Json.Serialize(jsonStatsToSend);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            var memoryStream = new System.IO.MemoryStream();
            var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress);
            gzipStream.Write(bytes, 0, bytes.Length);
            // Closing the gzip stream flushes its compressed tail into memoryStream; ToArray still
            // works on the memory stream after it is closed with it.
            gzipStream.Close();
            // forming request
            string archiveStringValue = Convert.ToBase64String(memoryStream.ToArray());
            memoryStream.Close();
            // Makes the Base64 text URL-safe by swapping + and / for - and _; = padding stays.
            archiveStringValue = archiveStringValue.Replace("+", "-").Replace("/", "_");
            // The vip pref must hold a boxed int for this cast; it is sent as pay.
            string vip = ((int)PrefsManager.GetObj(PrefsTypes.vip)).ToString();

            // Unlike order requests, uID here is the device identifier, not User.userID.
            return new Dictionary<string, string>
            {
                {"ctr", "statistics"},
                {"act", actionName},
                {"platform",Platform},
                {"uID", SystemInfo.deviceUniqueIdentifier},
                {"pay",vip},
                {"data", archiveStringValue}
            };
        }

        #endregion

        void PushToPlayerPrefs()
        {
            // Joins the day log with commas, so [100, 101] becomes "100,101".
            string log = _statLog.Aggregate(string.Empty, (current, s) => current + (s.ToString() + ","));
            // trim and save
            log = log.TrimEnd(',');
            PrefsManager.SetObj(PrefsTypes.StatisticsLog, log);

            string stat = Json.Serialize(_currStat);
            PrefsManager.SetObj(PrefsTypes.CurStatLog, stat);
        }

        void ReadFromPlayerPrefs()
        {
            string stat = PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString();
            // An empty stored value leaves a dictionary with no sections, so the first AddToStat
            // then goes through CreateNewStatLog.
            _currStat = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(stat))
            {
                _currStat = Json.Deserialize(stat) as Dictionary<string, object>;
            }
        }

        void CreateNewStatLog()
        {
            // Today is appended even if it is already logged, so the log can hold the same day
            // more than once.
            _statLog.Add(UnixTime.instance.GetTodayTime());
            _currStat = new Dictionary<string, object>();
            foreach (object statType in Enum.GetValues(typeof(StatisticType)))
            {
                // No total section is created here.
                if ((StatisticType)statType == StatisticType.total)
                    continue;
                _currStat.Add(statType.ToString(), new Dictionary<string, object>());
            }
        }

        static void WebRequestPost_RequestComplete2(object sender)
        {

        }

        public static bool NeedInStatistics(int sid)
        {
            // Only these four special sids count; every other sid returns false.
            switch (sid)
            {
                case (int)SpecialSid.need: 
                case (int)SpecialSid.droid: 
                case (int)SpecialSid.blueprint: 
                case (int)SpecialSid.alien:
                    return true;
                default:
                    return false;
            }
        }
        
        public static string GetPlatform()
        {
            return Platform;
        }        
        
        #endregion

        #region Facebook send statistics

        static void ActivateFacebook()
        {
            // FB.Init gets ActivateApp as its completion callback, so activation follows once
            // initialisation finishes.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("FB Init\n");
                FB.Init(FB.ActivateApp);
            }
        }

        static void OnPauseForFB(bool pauseStatus)
        {
            // Re-activates the Facebook app on every resume.
            if (!pauseStatus)
                ActivateFacebook();
        }

        /// <summary>
        /// Member names become a parameter and an event-name suffix in SendStat_AppEvent.
        /// </summary>
        private enum AppEventType
        {
            Run,
            Quit,
            Pause,
            Unpause,
            GetFocus,
            LostFocus
        }
       
        void OnApplicationFocus(bool hasFocus)
        {
            // Development builds send no focus, pause or quit events, and on pause they also skip
            // the save and the Facebook activation.
            if (IsDevelopmentBuild)
                return;

            if (hasFocus)
                SendStat_AppEvent(AppEventType.GetFocus);
            else
                SendStat_AppEvent(AppEventType.LostFocus);
        }
        
        void OnApplicationPause(bool pauseStatus)
        {
            if (IsDevelopmentBuild)
                return;

            OnPauseForFB(pauseStatus);
            if (pauseStatus)
            {
                // Raised before saving so listeners can record counters that the following save
                // then includes.
                OnTakeStatistic();
                PushToPlayerPrefs();
                SendStat_AppEvent(AppEventType.Pause);
            }
            else
            {
                // On resume, wait for server time and then try an upload.
                StartCoroutine(WaitTime());
                SendStat_AppEvent(AppEventType.Unpause);
            }
        }

        void OnApplicationQuit()
        {
            if (IsDevelopmentBuild)
                return;
            SendStat_AppEvent(AppEventType.Quit);
        }

        void SubscribeOnGameEvents()
        {
            // These static events keep this instance as a target; DontDestroyOnLoad keeps it alive
            // across scenes.
            User.UserLvlUp += SendStat_LevelAchived;
            BaseCutScene.OnTutorialEnd += SendStat_CompletedTutorial;
            FacebookManager.FirstLoginFBAction += SendStat_CompletedRegistration;
            Stock.OnHardSpendWithCount += SendStat_SpentCredits;
            AssetBundleLoader.OnBundlesLoaded += SendStat_DownloadBundlesComplete;
            AppsFlyerManager.OnInitializated += SendStat_AppRun;
            UserController.onHardTutorialComplete += SendStat_onHardTutorialComplete;
            UserController.onSoftTutorialComplete += SendStat_onSoftTutorialComplete;
            Shortcut.onFirstRun += SendStat_onFirstRunApp;
        }

        void SendStat_AppRun()
        {
            StartCoroutine(SendStatAppRun_Coro());
            
        }

        System.Collections.IEnumerator SendStatAppRun_Coro()
        {
            // The Run event goes out one second after AppsFlyer reports it is initialised.
            yield return new WaitForSeconds(1f);
            SendStat_AppEvent(AppEventType.Run);
        }

        void SendStat_onFirstRunApp()
        {
            var eventValues = new Dictionary<string, string>
            {
                {"af_time", UnixTime.instance.GetNowTime().ToString()}
            };

            AppsFlyer.trackRichEvent("af_first_app_run", eventValues);

        }

        void SendStat_onHardTutorialComplete()
        {
            var eventValues = new Dictionary<string, string>
            {
                {"af_level", User.instance.userLevel.ToString()}
            };

            AppsFlyer.trackRichEvent("af_tutorial_completion", eventValues);
        }

        void SendStat_onSoftTutorialComplete()
        {
            var eventValues = new Dictionary<string, string>
            {
                {"af_level", User.instance.userLevel.ToString()}
            };

            AppsFlyer.trackRichEvent("af_soft_tutorial_complete", eventValues);
        }

        public void SendStat_ZoneOpened(object sender, ZoneEventArgs zoneEventArgs)
        {
            var eventValues = new Dictionary<string, string>
            {
                {"af_zone_id", zoneEventArgs.zID.ToString()},
                {"af_map_id", zoneEventArgs.wID.ToString()}
            };

            AppsFlyer.trackRichEvent("af_zone_open", eventValues);
        }

        public void SendStat_QuestCompleate(object sender, QuestEventArgs eventArgs)
        {
            var eventValues = new Dictionary<string, string>
            {
                {"af_quest_id", eventArgs.QuestID.ToString()}
            };

            AppsFlyer.trackRichEvent("af_quest_pass", eventValues);
        }

        public void SendStat_LogPurchase(PurchaseEventArgs e, IAPBridge.OrderData purchaseData)
        {
            // Without order data, nothing is logged to either service.
            if (purchaseData == null)
                return;
            Dictionary<string, object> fbvalues = new Dictionary<string, object>
            {
                {"package_type", purchaseData.type},
                {"package_marketId", e.purchasedProduct.definition.storeSpecificId}
            };
            // https://developers.facebook.com/docs/unity/reference/current/FB.LogPurchase/
            FB.LogPurchase((float) e.purchasedProduct.metadata.localizedPrice,
                e.purchasedProduct.metadata.isoCurrencyCode, fbvalues);
            
            var eventValues = new Dictionary<string, string>
            {
                {"af_content_id", e.purchasedProduct.definition.storeSpecificId},
                {"af_content_type", purchaseData.type},
                {"af_revenue", e.purchasedProduct.metadata.localizedPrice.ToString()},
                {"af_currency", e.purchasedProduct.metadata.isoCurrencyCode}
            };

           AppsFlyer.trackRichEvent("af_purchase", eventValues);
        }

        public void SendStat_LevelAchived(int level)
        {
            // https://developers.facebook.com/docs/unity/reference/current/FB.LogAppEvent/
            Dictionary<string, object> fbvalues = new Dictionary<string, object>
            {
                {"current_level", level.ToString()},
            };
            FB.LogAppEvent("fb_mobile_level_achieved", 1f, fbvalues);
            
            var eventValues = new Dictionary<string, string>
            {
                {"af_level", level.ToString()},
            };

            AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
            // Levels up to 30 also get their own event name; level 7 sends af_level_achieved_7,
            // since the char '_' is concatenated as text.
            if (level <= 30)
            {
                var eventValuesLevel = new Dictionary<string, string>();
                AppsFlyer.trackRichEvent("af_level_achieved"+'_'+level, eventValuesLevel);
            }
        }

        public void SendStat_CompletedTutorial()
        {
            // https://developers.facebook.com/docs/unity/reference/current/FB.LogAppEvent/
            Dictionary<string, object> fbvalues = new Dictionary<string, object>
            {
                {"current_level", User.instance.userLevel},
            };
            FB.LogAppEvent("fb_mobile_tutorial_completion", 1f, fbvalues);

            var eventValues = new Dictionary<string, string>
            {
                {"af_level", User.instance.userLevel.ToString()},
            };

            AppsFlyer.trackRichEvent("af_tutorial_completion", eventValues);
        }

        public void SendStat_CompletedRegistration()
        {
            // https://developers.facebook.com/docs/unity/reference/current/FB.LogAppEvent/
            Dictionary<string, object> fbvalues = new Dictionary<string, object>
            {
                {"current_level", User.instance.userLevel},
            };
            FB.LogAppEvent("fb_mobile_complete_registration", 1f, fbvalues);
            
            var eventValues = new Dictionary<string, string>
            {
                {"af_level", User.instance.userLevel.ToString()},
            };
            AppsFlyer.trackRichEvent("af_complete_registration", eventValues);
        }

        public void SendStat_SpentCredits(int gemsAmount)
        {
            // https://developers.facebook.com/docs/unity/reference/current/FB.LogAppEvent/
            Dictionary<string, object> fbvalues = new Dictionary<string, object>
            {
                {"current_level", User.instance.userLevel},
                {"count", gemsAmount},
            };
            // The gem count is also passed as the event's summed value.
            FB.LogAppEvent("fb_mobile_spent_credits", gemsAmount, fbvalues);
            
            var eventValues = new Dictionary<string, string>
            {
                {"af_level", User.instance.userLevel.ToString()},
                {"af_count", gemsAmount.ToString()},
            };

            AppsFlyer.trackRichEvent("af_spent_credits", eventValues);
        }

        private void SendStat_DownloadBundlesComplete()
        {
            var eventValues = new Dictionary<string, string>
            {
            };

            AppsFlyer.trackRichEvent("af_bundles_downloaded", eventValues);

        }

        /// <summary>
        /// Sends two events: a generic one carrying the type as a parameter, and one whose name
        /// includes the type, such as af_app_event_Pause.
        /// </summary>
        private static void SendStat_AppEvent(AppEventType eventType)
        {
            var eventValue = new Dictionary<string, string>
            {
                { "af_event_type", Enum.GetName(typeof(AppEventType), eventType)},
                { "af_platform", Application.platform.ToString()}
            };
            //https://support.appsflyer.com/hc/en-us/articles/213671885-In-App-Events-TrackEvent-API-feature-for-mobile-
            AppsFlyer.trackRichEvent("af_app_event", eventValue);

            var eventValue2 = new Dictionary<string, string>
            {
                { "af_platform", Application.platform.ToString()}
            };
            AppsFlyer.trackRichEvent("af_app_event"+'_'+ Enum.GetName(typeof(AppEventType), eventType), eventValue2);
            
        }

        #endregion Facebook
    }
