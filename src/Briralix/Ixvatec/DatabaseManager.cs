/*
 * Fetches game configuration sections over HTTP from a list of mirror servers and stores the
 * results in the injected runtime config. ReadConfigs starts ReadConfigsCoroutine on the global
 * coroutine runner. That coroutine first loads the version table, then the server list, and uses
 * those versions to decide which other sections to request. Each request goes through
 * GetDataCoroutine, which tries the servers in list order until one returns a non-null result,
 * then remembers that server in the static RuntimeGameConfig.Server. ChangeServer uses the same
 * per-server request to move to another reachable server.
 */
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public class DatabaseManager
    {
        /// <summary>
        /// Starts as Connectivity, and this class sets it to Connected in the ReadConfigs
        /// completion handler. Being static, it is shared by every instance and reader.
        /// </summary>
        public static GameEnums.DatabaseStatus Status = GameEnums.DatabaseStatus.Connectivity;

        /// <summary>
        /// These readonly fields are set by Zenject injection, so the class has to be resolved
        /// through the container; built with new, they stay null.
        /// </summary>
        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;

        [Inject]
        private readonly GameConfig _gameConfig;

        [Inject]
        private readonly GlobalCoroutineManager _globalCoroutineManager;

        /// <summary>
        /// Returns at once while the work runs on the global coroutine runner. Status becomes
        /// Connected and callback runs when the coroutine ends, even when the internet check fails
        /// and nothing is fetched.
        /// </summary>
        public void ReadConfigs(System.Action callback = null)
        {
            DebugManager.Log("ReadConfigs from Database");

            _globalCoroutineManager.StartCoroutine(ReadConfigsCoroutine(() =>
            {
                Status = GameEnums.DatabaseStatus.Connected;
                callback?.Invoke();
            }));
        }

        /// <summary>
        /// Starts the coroutine and returns, so the caller cannot yield on it and learns of
        /// completion only through callback.
        /// </summary>
        private void GetData<T>(GameEnums.GameConfigs config, System.Action<T, bool> callback = null, int timeout = 10, bool ignoreErrors = true)
            where T : class
        {
            _globalCoroutineManager.StartCoroutine(GetDataCoroutine(config, callback, timeout, ignoreErrors));
        }

        /// <summary>
        /// Resolves the section's endpoint name from the GameConfigs value and tries each known
        /// server in list order, stopping at the first non-null result. The bool given to callback
        /// is true when the answering server differs from the one current at the start. Example:
        /// servers [A, B] with A current; A yields null and B answers, so callback gets (result,
        /// true) and B becomes current. If every server yields null, callback receives (null,
        /// false).
        /// </summary>
        private IEnumerator GetDataCoroutine<T>(GameEnums.GameConfigs config, System.Action<T, bool> callback = null, int timeout = 10, bool ignoreErrors = true)
            where T : class
        {
            // An empty current server falls back to the configured default before it is captured
            // for the changed-server comparison.
            if (string.IsNullOrEmpty(RuntimeGameConfig.Server))
            {
                RuntimeGameConfig.Server = _gameConfig.DefaultServer;
            }

            var oldServer = RuntimeGameConfig.Server;

            // A missing or empty server list is replaced by one holding only the default server,
            // so the loop makes at least one request.
            if (_runtimeGameConfig.Servers.Servers == null || _runtimeGameConfig.Servers.Servers.Count == 0)
            {
                _runtimeGameConfig.Servers.Servers = new System.Collections.Generic.List<string> {_gameConfig.DefaultServer};
            }

            var goodResponse = false;
            foreach (var server in _runtimeGameConfig.Servers.Servers)
            {
                var tempServer = server;
                // Yielding the nested coroutine makes the servers be tried one after another, not
                // in parallel.
                yield return GetDataCoroutine<T>(tempServer, _gameConfig.GetGameConfigValue(config), result =>
                {
                    if (result != null)
                    {
                        callback?.Invoke(result, oldServer != tempServer);
                        goodResponse = true;
                    }
                }, timeout, ignoreErrors);

                // The server that answered is stored globally, so later requests start from it.
                if (goodResponse)
                {
                    RuntimeGameConfig.Server = server;
                    yield break;
                }
            }
            // Reached only when no server returned data; callers see this as a null result, so
            // their null checks also cover total failure.
            callback.SafeInvoke(null, false);
        }

        /// <summary>
        /// Adapter that forwards every result from GetValueCoroutine to callback, null included.
        /// </summary>
        private IEnumerator GetDataCoroutine<T>(
            string server,
            string config,
            [NotNull]System.Action<T> callback,
            int timeout = 10,
            bool ignoreErrors = true)
            where T : class
        {
            yield return GetValueCoroutine<T>(server, config, result =>
            {
                callback(result);
            }, timeout, ignoreErrors);
        }

        private IEnumerator GetValueCoroutine<T>(string server, string method, System.Action<T> callback, int timeout = -1, bool ignoreErrors = true)
            where T : class
        {
            // The URL is the plain concatenation server + ServerApi + method, so any separators
            // must already be part of those strings. Timeout and ignoreErrors pass through
            // unchanged; the only caller here always supplies its own timeout.
            yield return NetworkManager.GetRequestCoroutine<T>(server + _gameConfig.ServerApi + method, callback, timeout, ignoreErrors);
        }

        /// <summary>
        /// The caller has to run this as a coroutine. It tries every listed server except the
        /// current one, requesting the server list with a timeout of 1. On the first non-null
        /// answer it reports true and makes that server current. If none answers, or the list holds
        /// only the current server, it reports false.
        /// </summary>
        public IEnumerator ChangeServer([NotNull]System.Action<bool> callback)
        {
            var oldServer = RuntimeGameConfig.Server;
            var goodResponse = false;

            // Where drops the current server, so oldServer != tempServer inside the callback is
            // true for every candidate.
            foreach (var server in _runtimeGameConfig.Servers.Servers.Where(s => s != oldServer))
            {
                var tempServer = server;
                yield return GetDataCoroutine<ServersModel>(tempServer, _gameConfig.GetGameConfigValue(GameEnums.GameConfigs.db_servers), result =>
                {
                    if (result != null)
                    {
                        callback?.Invoke(oldServer != tempServer);
                        goodResponse = true;
                    }
                }, 1);

                if (goodResponse)
                {
                    RuntimeGameConfig.Server = server;
                    yield break;
                }
            }

            callback(false);
        }

        /// <summary>
        /// Versions are read first because every NeedUpdate check below reads
        /// _runtimeGameConfig.Versions. The server list comes next because later requests iterate
        /// it. Both are awaited with yield return. The other sections are launched with GetData and
        /// run concurrently. Only those whose model reported NeedWaiting before the request add to
        /// startedCoroutines, and the final WaitUntil holds until those have finished.
        /// </summary>
        private IEnumerator ReadConfigsCoroutine(System.Action callback)
        {
            // Without a connection, nothing is fetched or timestamped and the callback runs at
            // once.
            if (InternetManager.CheckInternetConnection())
            {
                // Counts outstanding requests that reading must wait for. Sections that need no
                // waiting update in the background and may finish after callback has run.
                var startedCoroutines = 0;

                // If this fails, the previously stored Versions remain and are used for the checks
                // below.
                yield return GetDataCoroutine<VersionsModel>(GameEnums.GameConfigs.db_versions, (result, _) =>
                {
                    if (result != null)
                    {
                        _runtimeGameConfig.Versions = result;
                    }
                }, 5);

                if (_runtimeGameConfig.Servers.NeedUpdate(_runtimeGameConfig.Versions.Servers))
                {
                    yield return GetDataCoroutine<ServersModel>(GameEnums.GameConfigs.db_servers, (result, _) =>
                    {
                        if (result != null)
                        {
                            // The new model is given the previous model and the version number
                            // before it replaces the stored one.
                            result.SetTimestamp(_runtimeGameConfig.Servers, _runtimeGameConfig.Versions.Servers);
                            _runtimeGameConfig.Servers = result;
                        }
                    }, 3);
                }
                if (_runtimeGameConfig.Categories.NeedUpdate(_runtimeGameConfig.Versions.Categories))
                {
                    if (_runtimeGameConfig.Categories.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    // GetDataCoroutine reports null when every server fails, so this callback runs
                    // on failure too and the counter is decremented either way.
                    GetData<CategoriesModel>(GameEnums.GameConfigs.db_categories, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.Categories, _runtimeGameConfig.Versions.Categories);
                            _runtimeGameConfig.Categories = result;
                        }

                        // This checks NeedWaiting on whichever model is stored now: the new one on
                        // success, the old one on failure.
                        if (_runtimeGameConfig.Categories.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    });
                }
                if (_runtimeGameConfig.Images.NeedUpdate(_runtimeGameConfig.Versions.Images))
                {
                    if (_runtimeGameConfig.Images.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<ImagesModel>(GameEnums.GameConfigs.db_images, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.Images, _runtimeGameConfig.Versions.Images);
                            _runtimeGameConfig.Images = result;
                        }

                        if (_runtimeGameConfig.Images.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    });
                }
                if (_runtimeGameConfig.Localization.NeedUpdate(_runtimeGameConfig.Versions.Localization))
                {
                    if (_runtimeGameConfig.Localization.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<LocalizationModel>(GameEnums.GameConfigs.db_localization, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.Localization, _runtimeGameConfig.Versions.Localization);
                            _runtimeGameConfig.Localization = result;
                        }

                        if (_runtimeGameConfig.Localization.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    });
                }
                if (_runtimeGameConfig.PaidItems.NeedUpdate(_runtimeGameConfig.Versions.PaidItems))
                {
                    if (_runtimeGameConfig.PaidItems.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    // From here on, sections pass ignoreErrors false to the network request; the
                    // three above use the default true.
                    GetData<PaidItemsModel>(GameEnums.GameConfigs.db_paid_items, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.PaidItems, _runtimeGameConfig.Versions.PaidItems);
                            _runtimeGameConfig.PaidItems = result;
                        }

                        if (_runtimeGameConfig.PaidItems.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.Musics.NeedUpdate(_runtimeGameConfig.Versions.Musics))
                {
                    if (_runtimeGameConfig.Musics.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<MusicsModel>(GameEnums.GameConfigs.db_musics, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.Musics, _runtimeGameConfig.Versions.Musics);
                            _runtimeGameConfig.Musics = result;
                        }

                        if (_runtimeGameConfig.Musics.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.OurGames.NeedUpdate(_runtimeGameConfig.Versions.OurGames))
                {
                    if (_runtimeGameConfig.OurGames.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<OurGamesModel>(GameEnums.GameConfigs.db_our_games, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.OurGames, _runtimeGameConfig.Versions.OurGames);
                            _runtimeGameConfig.OurGames = result;
                        }

                        if (_runtimeGameConfig.OurGames.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.Events.NeedUpdate(_runtimeGameConfig.Versions.Events))
                {
                    if (_runtimeGameConfig.Events.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<EventsModel>(GameEnums.GameConfigs.db_events, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.Events, _runtimeGameConfig.Versions.Events);
                            _runtimeGameConfig.Events = result;
                        }

                        if (_runtimeGameConfig.Events.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.LocalPushes.NeedUpdate(_runtimeGameConfig.Versions.LocalPushes))
                {
                    if (_runtimeGameConfig.LocalPushes.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<LocalPushesModel>(GameEnums.GameConfigs.db_pushes, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.LocalPushes, _runtimeGameConfig.Versions.LocalPushes);
                            _runtimeGameConfig.LocalPushes = result;
                        }

                        if (_runtimeGameConfig.LocalPushes.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.News.NeedUpdate(_runtimeGameConfig.Versions.News))
                {
                    if (_runtimeGameConfig.News.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<NewsModel>(GameEnums.GameConfigs.db_news, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.News, _runtimeGameConfig.Versions.News);
                            _runtimeGameConfig.News = result;
                        }

                        if (_runtimeGameConfig.News.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }
                if (_runtimeGameConfig.TopBanners.NeedUpdate(_runtimeGameConfig.Versions.TopBanners))
                {
                    if (_runtimeGameConfig.TopBanners.NeedWaiting())
                    {
                        startedCoroutines++;
                    }

                    GetData<TopBannersModel>(GameEnums.GameConfigs.db_top_banners, (result, _) =>
                    {
                        if (result != null)
                        {
                            result.SetTimestamp(_runtimeGameConfig.TopBanners, _runtimeGameConfig.Versions.TopBanners);
                            _runtimeGameConfig.TopBanners = result;
                        }

                        if (_runtimeGameConfig.TopBanners.NeedWaiting())
                        {
                            startedCoroutines--;
                        }
                    }, 10, false);
                }

                // WaitUntil re-checks the counter each frame. With no waited-for sections it is
                // already 0 and passes at once. Example: Categories and Images both need waiting,
                // so the counter is 2, and reading proceeds after both callbacks have decremented
                // it.
                yield return new WaitUntil(() => startedCoroutines <= 0);
                // Recorded only on the connected path, after the waited-for sections have
                // finished.
                RuntimeGameConfig.TimeLastUpdateDataBase = System.DateTime.UtcNow;
            }

            // Reached on both the offline and the online path.
            callback();
        }
    }
}
