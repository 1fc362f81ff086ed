using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using System;

namespace Albetia
{
	/// <summary>
	/// Fetches the application record, builds the HTML template URL and shows it in the web view.
	/// When forceHideTemplate is set, it starts the scene and AR directly instead.
	/// </summary>
	public class HTMLTemplateAdapter : AlbetiaUserAdapter
	{
        // sub key in playerpref to check if this is the first time the user has run the app
        private const string FIRST_RUN_SUBKEY = "IS_FIRST_RUN";

        private string url;

        // the loading screen game object to hide when everything is loaded
        public GameObject loadingScreen;

        // if this is set to true, the template will not be shown and instead adapter will assume personal control over managers
        public bool forceHideTemplate = false;

        public override void OnPreFetch()
        {
            // ensure we don't prematurely start creating content before the cloud is ready.
            HTMLTemplate html = HTMLTemplate.Instance;
            // These values are unused here. They are read only for the effect of obtaining the
            // instances before any content is created.
            AlbetiaAugmentationController augmentationController = AlbetiaAugmentationController.Instance;
            AlbetiaCustomEventExecutor customEventExecutor = AlbetiaCustomEventExecutor.Instance;

            // send GET request to get application ID
            AlbetiaHTTPManager.Instance.Request(AlbetiaAPIHelper.GetAPIURL(APIEndpointType.Application, CMSApplication.Instance.projectID), delegate (HTTPResponse res, AlbetiaHTTPManager.RequestState status)
            {
                // A request that got no answer, or an error other than the 404 read below, shows a
                // connection error, and fetching stays blocked.
                if (status == AlbetiaHTTPManager.RequestState.FAILED && res.StatusCode != 404)
                {
                    AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CONNECTION, "Failed to load the app. Please check your internet connection and retry.");
                    return;
                }

                AlbetiaJSON appIDFetcher = new AlbetiaJSON(res.DataAsText, delegate (AlbetiaJSON finishedJSON)
                {
                    // A missing ID or a 404 code stops here with an error notification, and
                    // fetching stays blocked.
                    if (finishedJSON["ID"].IsNullNode() || finishedJSON["code"].GetInt() == 404)
                    {
                        AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.HTML, "This app is no longer available. Please contact support@vendor.example for further assistance.");
                        return;
                    }

                    // Only a response whose header reads exactly "2.0" continues. A missing header
                    // is treated like any other version.
                    if(!res.Headers.ContainsKey("cms-api-version") || res.Headers["cms-api-version"][0].CompareTo("2.0") != 0)
                    {
                        AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR, AlbetiaMessageNotification.NotificationCategory.CLOUD, "An updated version of this app is available. Please update via the app store.");
                        return;
                    }
                    
                    int homePageID = finishedJSON["HomePageID"].GetInt();
                    // Missing fields fall back to the configured project ID and to the base API
                    // URL followed by a slash.
                    int appID = finishedJSON["ID"].GetInt(CMSApplication.Instance.projectID);
                    string rootURL = finishedJSON["HomePage"].GetString(CMSApplication.Instance.baseApiURL + "/");

                    // For example, "root/" with theme "main", appid 5 and homepage 12 gives
                    // "root/main?appid=5&homepageid=12".
                    url = rootURL + finishedJSON["Theme"].GetString() + "?appid=" + appID + "&homepageid=" + homePageID;
                    // Fetching is unblocked only after the app record and API version have both
                    // been accepted.
                    CMSApplication.Instance.Fetcher.ForceBlockFetching = false;
                    ShowWeb();
                });
            }, null, isCached: false);
        }

        public override void OnPostFetch()
        {
        }

        public override void OnRestart()
        {
        }

        public override void OnLoading(float percentage)
        {

        }

        // shows web panel
        public void ShowWeb()
        {
            if (!forceHideTemplate)
            {
                // Callbacks are registered before ShowView so that events raised by the page as it
                // loads are handled.
                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnUIContentFinishedLoading, delegate (AlbetiaJSON obj)
                {
                    AlbetiaAugmentationController.Instance.DisableARCamera();
                    AlbetiaAugmentationController.Instance.DisableCloudRecognition();
                    AlbetiaSceneManager.Instance.BeginAssembly();
                    DisableLoadingScreen();

                    HTMLTemplate.Instance.Show();

                    // check if this is the user's first time, will return 0 by default
                    int isFirstRun = PlayerPrefs.GetInt(CMSApplication.Instance.baseApiURL + "_" + CMSApplication.Instance.projectID + "_" + FIRST_RUN_SUBKEY, 0);

                    // The value is read before it is written, so isFirstRun is reported as true
                    // exactly once per key.
                    if (isFirstRun == 0)
                    {
                        // let application store it's isFirstRun now, future calls by developer will be 1
                        PlayerPrefs.SetInt(CMSApplication.Instance.baseApiURL + "_" + CMSApplication.Instance.projectID + "_" + FIRST_RUN_SUBKEY, 1);
                        PlayerPrefs.Save();
                    }

                    AlbetiaJSONCompiler.Instance.Put("isFirstRun", isFirstRun == 0 ? true : false);
                    AlbetiaJSONCompiler.Instance.Deploy("DeviceInfo");
                });

                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnTakeScreenshot, delegate (AlbetiaJSON obj)
                {
                    AlbetiaUtil.Instance.TakeAndShareScreenshot();
                });

                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnOpenUrlExternalBrowser, delegate (AlbetiaJSON obj)
                {
                    // The page sends the URL as Base64 of ASCII text. Malformed input makes
                    // FromBase64String throw a FormatException.
                    byte[] decodedBytes = Convert.FromBase64String(obj["url"].GetString());
                    string url = System.Text.Encoding.ASCII.GetString(decodedBytes);

                    Application.OpenURL(url);
                });

                UnityJSComm.Instance.AddSchemeCallback(UnityJSComm.Schemes.OnOpenUrlInternalBrowser, delegate (AlbetiaJSON obj)
                {
                    byte[] decodedBytes = Convert.FromBase64String(obj["url"].GetString());
                    string url = System.Text.Encoding.ASCII.GetString(decodedBytes);

                    HTMLTemplate.Instance.ShowExternalView(url);
                });

                // displays the web view imminently and load in URL
                HTMLTemplate.Instance.EnableView();
                HTMLTemplate.Instance.ShowView(url);
            }
            else
            {
                // Without the template, AR is enabled here, whereas the template path disables the
                // camera and cloud recognition.
                AlbetiaSceneManager.Instance.BeginAssembly();
                DisableLoadingScreen();
                AlbetiaAugmentationController.Instance.EnableARCamera();
                AlbetiaAugmentationController.Instance.EnableCloudRecognition();
            }
        }

        // begins coroutine to hide loading screen, duh
        private IEnumerator HideLoadingScreen()
        {
            yield return new WaitForSeconds(0.5f);
            loadingScreen.SetActive(false);
        }

        // disables the loading screen
        private void DisableLoadingScreen()
        {
            // Only an active loading screen is switched off.
            if (loadingScreen.activeInHierarchy)
            {
                loadingScreen.SetActive(false);
            }
        }
    }
}
