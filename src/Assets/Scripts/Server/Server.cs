/*
 * Talks to the game backend over HTTP under the v2 path of the base URL, through GET and POST
 * coroutines that hand back the response text and an error string. On game entry it first compares
 * the build number with the server's least and recommended versions and shows an update popup when
 * needed. It then downloads the bundle list, stores it through StorageController, and starts
 * loading the initial bundles. When the download fails and no stored list can be read, a
 * lost-connection popup retries the download. Other calls fetch offers, events and advertising, or
 * log a payment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using EncryptStringSample;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Server
{
    public class Server : MonoSingleton<Server>
    {
        private byte[] _bundleList;
        public bool IgnoreServerSave;
        public bool Cheat;
        public bool DontLoadServerSave;

        /// <summary>
        /// Keeps this object across scene loads and makes sure a StorageController exists, because
        /// the bundle list download later saves to it or reads from it.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            Debug.Log("Server created");
            Object.DontDestroyOnLoad(this);

            if (!StorageController.HasInstance)
            {
                StorageController.CreateInstance(false);
            }
        }

        /// <summary>
        /// Wraps the purchase details as strings in an action/data payment message and posts it to
        /// v2/log without a signature or headers; the reply is never read.
        /// </summary>
        public void SaveMoney(string id, string money, string code, string usd)
        {
            JSONObject json = new JSONObject();
            json.AddField("action", "payment");
            JSONObject data = new JSONObject();
            data.AddField("productId", id);
            data.AddField("localizedPrice", money);
            data.AddField("currencyCode", code);
            data.AddField("inUsd", usd);
            json.AddField("data", data);
            StartCoroutine(SaveMoneyToServer(json));
        }
        
        /// <summary>
        /// The version check runs first; only when it lets play continue does the bundle list
        /// download start and game entry get tracked.
        /// </summary>
        public void EnterGame()
        {
            CheckVersion(() =>
            {
                GetBundleList();
                if (AnalyticsController.HasInstance)
                {
                    AnalyticsController.Instance.TrackGameEnter();
                }
            });
        }

        /// <summary>
        /// Reads the recommended version under the platform key and the least version under the
        /// platform key plus "Least". For example, build 40 with least 42 opens the forced update
        /// popup and never calls callback. Build 41 with least 40 and recommended 42 opens the
        /// recommended popup and calls callback when that popup closes.
        /// </summary>
        public void CheckVersion(Action callback)
        {
            Request("versions", (resp, error) =>
            {
                if (error == null)
                {
                    try
                    {
                        JSONNode obj = JSON.Parse(resp);
                        int recommended = Convert.ToInt32((string) obj["data"][ConstantsNetwork.GetPlatformType()]);
                        int least = Convert.ToInt32((string) obj["data"][ConstantsNetwork.GetPlatformType() + "Least"]);
                        int current = ResourceManager.GetGeneralSettings().GetBuildNumber();
                        
                        // A value of zero or below on either side turns this test off, so an unset
                        // build number or missing server value never forces an update.
                        if (current > 0 && least > 0 && current < least)
                        {
                            UIMainController.Instance.GetWindow<UIForcedUpdatePopup>("ForcedUpdate").OpenPopup(x =>
                            {
                            });
                            return;
                        }

                        if (current > 0 && recommended > 0 && current < recommended)
                        {
                            UIMainController.Instance.GetWindow<UIForcedUpdatePopup>("RecommendedUpdate").
                                OpenPopup(x =>
                                {
                                    callback();
                                });
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Reached on a request error, a parse exception, or when neither version test
                // fires, so play continues without any popup.
                callback();
            });
        }

        public void GetBundleList()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Downloading savefile from server");
            }
            DownloadBundleList();
        }

        /// <summary>
        /// Sends platform, game version and the uibundle version to offers.list. Success means only
        /// a non-empty reply, which is always empty when the request errored.
        /// </summary>
        public void GetSpecialOffers(Action<bool, string> callback)
        {
            var json = new JSONObject();
            json.AddField("platform", ConstantsNetwork.GetPlatformType());
            json.AddField("gameversion", ResourceManager.GetGeneralSettings().MajorBundleVersionInt);
            json.AddField("version", MonoSingleton<AssetBundlesLoader>.Instance.GetServerBundleParams("uibundle").version);
            Request("offers.list", json, (resp, error) =>
            {
                callback(!string.IsNullOrEmpty(resp), resp);
            });
        }

        /// <summary>
        /// Adds m3 and daily only when they are given. With neither argument the body is an empty
        /// JSON object, which Post still signs because it is not null.
        /// </summary>
        public void GetEvents(Action<bool, string> callback, int? match3Level = null, int? dailyLogins = null)
        {
            var json = new JSONObject();
            if (match3Level != null)
            {
                json.AddField("m3", (int)match3Level);
            }
            if (dailyLogins != null)
            {
                json.AddField("daily", (int)dailyLogins);
            }
            
            Request("events", json, (resp, error) =>
            {
                callback(!string.IsNullOrEmpty(resp), resp);
            });
        }

        public void GetAdvertising(Action<bool, string> callback)
        {
            var json = new JSONObject();
            Request("advertising", json, (resp, error) =>
            {
                callback(!string.IsNullOrEmpty(resp), resp);
            });
        }

        /// <summary>
        /// Each POST gets a fresh header dictionary because Post adds keys to it.
        /// </summary>
        public void Request(string path, JSONObject json, Action<string, string> callBack = null)
        {
            StartCoroutine(Post(path, json, new Dictionary<string, string>(), callBack));
        }

        public void Request(string path, Action<string, string> callBack = null)
        {
            StartCoroutine(Get(path, callBack));
        }

        private IEnumerator SaveMoneyToServer(JSONObject json)
        {
            string url = ConstantsNetwork.GetBaseURL() + "v2/log";
            byte[] body = System.Text.Encoding.UTF8.GetBytes(json.ToString());
        
            WWW www = new WWW (url, body);

            yield return www;
        }

        /// <summary>
        /// On error it falls back to the list stored on disk. Only if that also fails does it open
        /// the lost-connection popup, whose reconnect calls this method again, and it returns
        /// without loading bundles. In the success case and the fallback case alike, initial bundle
        /// loading starts afterwards.
        /// </summary>
        private void DownloadBundleList()
        {
            int majorBundle = ResourceManager.GetGeneralSettings().MajorBundleVersionInt;
            string path = string.Format("{0}/{1}/{2}", "bundles/", ConstantsNetwork.GetBundleType(), majorBundle);
            Request(path, (resp, error) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogWarning("Bundle list download failed " + error);
                    bool readFromFile = StorageController.Instance.ReadBundlesListFromFile();
                    if (!readFromFile)
                    {
                        ShowLostConnectionPopup(() =>
                        {
                            DownloadBundleList();
                        });
                        return;
                    }
                }
                else
                {
                    Debug.LogWarning("Bundle list downloaded!");
                    StorageController.Instance.SaveBundlesList(resp);
                }
                SceneLoader.Instance.LoadInitialBundles();
            });
        }

        private void ShowLostConnectionPopup(Action onReconnect)
        {
            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupFirstLoad(x =>
            {
                onReconnect();
            });
        }

        /// <summary>
        /// Sends "{}" when json is null, and adds the X-Signature HMAC of the body with the server
        /// key only when json is given. The callback gets the UTF-8 body text, or an empty string
        /// plus the error message on failure.
        /// </summary>
        private IEnumerator Post(string path, JSONObject json, Dictionary<string, string> headers, Action<string, string> callBack = null)
        {
            string url = ConstantsNetwork.GetBaseURL() + "v2/" + path;
            byte[] body;
            if (json == null)
            {
                body = System.Text.Encoding.UTF8.GetBytes("{}");
            }
            else
            {
                body = System.Text.Encoding.UTF8.GetBytes(json.ToString());
            }
            // Dictionary.Add throws if the caller's headers already hold Content-Type or
            // X-Signature.
            headers.Add("Content-Type", "application/json");
            if (json != null)
            {
                headers.Add("X-Signature", StringCipher.ComputeHmac(body, ConstantsNetwork.GetServerKeyBytes()));
            }
            
            WWW www = new WWW (url, body, headers);

            yield return www;

            if (callBack != null)
            {
                string response = string.Empty;
                if (www.error == null)
                {
                    response = System.Text.Encoding.UTF8.GetString(www.bytes);
                }
                callBack(response, www.error);
            }
        }

        /// <summary>
        /// Handles the reply like Post but sends no body, headers or signature.
        /// </summary>
        private IEnumerator Get(string path, Action<string, string> callBack = null)
        {
            string url = ConstantsNetwork.GetBaseURL() + "v2/" + path;
            WWW www = new WWW (url);
            yield return www;

            if (callBack != null)
            {
                string response = string.Empty;
                if (www.error == null)
                {
                    response = System.Text.Encoding.UTF8.GetString(www.bytes);
                }
                callBack(response, www.error);
            }
        }
    }
}
