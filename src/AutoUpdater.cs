/*
 * Decides at startup whether the installed build may continue, and loads the
 * "ConnexionClientToServer" scene when it can. Start picks a path by platform. Android, iOS and
 * Windows Store builds send their platform code to the version endpoint through ApiManager and get
 * the answer back in a callback. Desktop Windows compares against a plain text version file and,
 * when it differs, downloads and silently runs an installer. Each store callback first checks the
 * server's minimum version and shows the blocking screen if the build is too old. Otherwise it
 * either offers the store page through newUpdateScreen and RedirectToUpdatePage, or moves on to
 * the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using System.IO;
using System.Diagnostics;
using System;
using Newtonsoft.Json.Linq;

public class AutoUpdater : MonoBehaviour
{
    public GameObject autoUpdaterScreen;
    public GameObject newUpdateScreen;
    public GameObject notLegitVersionScreen;

    /// <summary>
    /// Shared request parameters; every store check clears it before adding its single "plateform"
    /// entry, so only one check should be in flight at a time.
    /// </summary>
    SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();


    /// <summary>
    /// Installed build version, parsed once in Start; every comparison in this class reads it, so
    /// Start must run before any callback arrives.
    /// </summary>
    private System.Version currentVersion;

    //WINDOWS
    [Header("Windows")]
    private string winVersionUrl = "https://downloads.example/windows/version.txt";
    /// <summary>
    /// Downloaded only when the text at winVersionUrl names a version different from the installed
    /// one.
    /// </summary>
    private string installerUrl = "https://downloads.example/windows/latest/Setup.exe";

    [Header("Apple")]
    private string appleVersionUrl = "https://itunes.apple.com/lookup?bundleId=com.example.brainstorm";
    private string appleUpdateUrl = "https://testflight.apple.com/join/YOUR_TESTFLIGHT_CODE";

    //ANDROID
    [Header("Android")]
    private string androidUpdateUrl = "https://play.google.com/store/apps/details?id=com.example.brainstorm";

    [Header("UWP")]
    private string windowsStoreUpdateUrl = "https://apps.microsoft.com/detail/YOUR_STORE_ID";

    /// <summary>
    /// Store page that RedirectToUpdatePage opens; it is set at the start of whichever version
    /// callback runs.
    /// </summary>
    public string urlForUpdate;
    /// <summary>
    /// Only read on the default platform branch, where true sends the check to the Windows Store
    /// endpoint instead of the version file.
    /// </summary>
    public bool isUWP;

    public TMPro.TextMeshProUGUI currentActionText;

    /// <summary>
    /// Set only on the iOS path; true means the store lists a version newer than the installed one,
    /// so an update is offered.
    /// </summary>
    public bool isTheVersionOK;

    void Start()
    {
        // Application.version must parse as a System.Version with at least major and minor parts,
        // e.g. "1.4.2".
        currentVersion = new System.Version(Application.version);

        // Any platform not listed, including Windows players and the editor, falls through to the
        // default branch.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                StartCoroutine(CheckForAndroidUpdate());
                break;
            case RuntimePlatform.IPhonePlayer:
                StartCoroutine(CheckForAppleUpdate());
                break;
            case RuntimePlatform.LinuxPlayer:
                StartCoroutine(CheckForLinuxUpdate());
                break;
            default:
                if(isUWP)
                {
                    StartCoroutine(CheckForWindowsStoreUpdate());
                }
                else
                {
                    StartCoroutine(CheckForWinUpdate());
                }
                break;
        }
    }

    IEnumerator CheckForWinUpdate()
    {
        // Show the panel.
        autoUpdaterScreen.SetActive(true);

        using (UnityWebRequest request = UnityWebRequest.Get(winVersionUrl))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // The version file must hold a version string; Trim drops a trailing newline such
                // as "1.4.3\n".
                var newVersion = new System.Version(request.downloadHandler.text.Trim());

                // Any difference triggers an install, not only a newer remote version: with 1.4.2
                // installed, a remote 1.4.1 also downloads.
                if (newVersion != currentVersion)
                {
                    currentActionText.text = "Mise à jour disponible : " + newVersion + "actuelle : " + currentVersion; 
                    StartCoroutine(DownloadAndInstall());
                }
                else
                {
                    currentActionText.text = "Application à jour.";
                    // Only an exact match moves on to the connection scene.
                    SceneManager.LoadScene("ConnexionClientToServer");
                }
            }
            else
            {
                // On a network failure the panel stays up with this message and no scene is
                // loaded.
                currentActionText.text = "Échec de la vérification de mise à jour.";
            }
        }

    }

    IEnumerator DownloadAndInstall()
    {
        currentActionText.text = "Téléchargement de la mise à jour...";
        // The installer always lands at the same cache path, so each download overwrites the
        // previous one.
        string tempPath = Path.Combine(Application.temporaryCachePath, "Orb.Brainstorming_Setup.exe");

        using (UnityWebRequest download = UnityWebRequest.Get(installerUrl))
        {
            // DownloadHandlerFile streams the body straight to tempPath instead of holding it in
            // memory.
            download.downloadHandler = new DownloadHandlerFile(tempPath);
            yield return download.SendWebRequest();

            if (download.result == UnityWebRequest.Result.Success)
            {
                currentActionText.text = "Installation de la mise à jour...";

                // UseShellExecute lets the OS launch the downloaded executable; "/SILENT" is
                // passed to it as its only argument.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = tempPath,
                    Arguments = "/SILENT", // installation silencieuse
                    UseShellExecute = true
                };

                System.Diagnostics.Process.Start(psi);
                // The app quits right after starting the installer and does not wait for it to
                // finish.
                Application.Quit();
            }
            else
            {
                currentActionText.text = "Échec du téléchargement de la mise à jour.";
            }
        }
    }

    IEnumerator CheckForWindowsStoreUpdate()
    {
        argument.Clear();
        argument.Add("plateform", "UWP");

        // The request result arrives later in WindowsStoreVersionReceived; this coroutine only
        // starts the call.
        ApiManager.Instance.CheckVersion(
                                    "/v1/versioning/plateformVersion.php", // url
                                     new Action<string>(WindowsStoreVersionReceived), // Specify the type
                                    argument
                                  );
        // Yields once so the method can be started with StartCoroutine; no work follows the yield.
        yield return null;
    }

    void WindowsStoreVersionReceived(string version)
    {
        urlForUpdate = windowsStoreUpdateUrl;
        // The response must be a JSON object with "min_version" and "current_version" string
        // fields, e.g. {"min_version":"1.2.0","current_version":"1.4.0"}.
        var minVersion = new System.Version(JObject.Parse(version)["min_version"].ToString());
        // This local holds the latest version reported by the server; this.currentVersion is still
        // the installed build.
        var currentVersion = new System.Version(JObject.Parse(version)["current_version"].ToString());
        UnityEngine.Debug.Log(version);


        // A true result means the installed build is below the minimum; the blocking screen is
        // already shown and nothing else runs.
        if (CheckIfVersionIsLegit(minVersion))
        {
            //Impossible de continuer.
            return;
        }

        //Check si version dispo.
        if (currentVersion > this.currentVersion)
        {
            // Newer version reported: the player stays on this scene until RedirectToUpdatePage is
            // invoked.
            newUpdateScreen.SetActive(true);
            UnityEngine.Debug.Log("UNE NOUVELLE VERSION EST DISPO SUR WINDOWS STORE");
        }
        else
        {
            UnityEngine.Debug.Log("APP ANDROID A JOUR");
            // Installed build is equal to or newer than the server's latest, so the app proceeds
            // to the connection scene.
            AppIsUpdated();
        }
    }

    IEnumerator CheckForAndroidUpdate()
    {
        argument.Clear();
        argument.Add("plateform", "AND");

        ApiManager.Instance.CheckVersion(
                                    "/v1/versioning/plateformVersion.php", // url
                                     new Action<string>(AndroidVersionReceived), // Specify the type
                                    argument
                                  );
        yield return null;
    }

    void AndroidVersionReceived(string version)
    {
        // Same flow as the Windows Store callback, with the Play Store page as the redirect
        // target.
        urlForUpdate = androidUpdateUrl;
        var minVersion = new System.Version(JObject.Parse(version)["min_version"].ToString());
        var currentVersion = new System.Version(JObject.Parse(version)["current_version"].ToString());
        UnityEngine.Debug.Log(version);


        if (CheckIfVersionIsLegit(minVersion))
        {
            //Impossible de continuer.
            return;
        }

        //Check si version dispo.
        if (currentVersion > this.currentVersion )
        {
            newUpdateScreen.SetActive(true);
            UnityEngine.Debug.Log("UNE NOUVELLE VERSION EST DISPO SUR ANDROID");
        }
        else
        {
            UnityEngine.Debug.Log("APP ANDROID A JOUR");
            AppIsUpdated();
        }
    }

    IEnumerator CheckForAppleUpdate()
    {
        argument.Clear();
        argument.Add("plateform", "IOS");

        ApiManager.Instance.CheckVersion(
                                    "/v1/versioning/plateformVersion.php", // url
                                    new Action<string>(AppleReceived), // Specify the type
                                    argument
                                  );
        
        yield return null;
    }

    void AppleReceived(string version)
    {
        // The iOS check needs a further web request after the server reply, so the callback hands
        // off to a coroutine.
        StartCoroutine(AppleVersionReceived(version));
    }

    IEnumerator AppleVersionReceived(string version)
    {

        urlForUpdate = appleUpdateUrl;
        // Only "min_version" is read from the server here; the latest version comes from the store
        // lookup below.
        var minVersion = new System.Version(JObject.Parse(version)["min_version"].ToString());


        if (CheckIfVersionIsLegit(minVersion))
        {
            //Impossible de continuer.
            yield break;
        }

        // Store lookup by bundle id; the response is parsed by ExtractVersionFromJson.
        using (UnityWebRequest request = UnityWebRequest.Get(appleVersionUrl))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var json = request.downloadHandler.text;
                // The parsed string must be a valid version; ExtractVersionFromJson returns its
                // fallback text when no result is found.
                var newVersion = new System.Version(ExtractVersionFromJson(json));

                // E.g. store 1.5.0 against installed 1.4.2 gives true and shows the update screen;
                // equal versions go on to the next scene.
                isTheVersionOK = newVersion > currentVersion;

                if (isTheVersionOK)
                {
                    newUpdateScreen.SetActive(true);
                    UnityEngine.Debug.Log("UNE MISE A JOUR EST NECESSAIRE, version : " + newVersion + "current version : " + currentVersion);
                }
                else
                {
                    AppIsUpdated();
                    UnityEngine.Debug.Log("LA VERSION EST A JOUR, version : " + newVersion + "current version : " + currentVersion);
                }
            }
            else
            {
                currentActionText.text = "Échec de la vérification de mise à jour.";
            }
        }
    }

    /// <summary>
    /// JsonUtility maps the store lookup response onto these two classes; only the first result's
    /// version field is read.
    /// </summary>
    [Serializable]
    public class ItunesResultWrapper
    {
        public int resultCount;
        public AppStoreApp[] results;
    }

    [Serializable]
    public class AppStoreApp
    {
        public string version;
    }

    /// <summary>
    /// Returns the version of the first lookup result, or the literal fallback text when the count
    /// is zero or parsing throws.
    /// </summary>
    private string ExtractVersionFromJson(string json)
    {
        try
        {
            ItunesResultWrapper wrapper = JsonUtility.FromJson<ItunesResultWrapper>(json);

            // resultCount is trusted as the count of entries in results; index 0 is read only when
            // it is positive.
            if (wrapper.resultCount > 0)
            {
                return wrapper.results[0].version;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Erreur lors du parsing JSON : " + e.Message);
        }

        return "Version inconnue";
    }

    /// <summary>
    /// Returns true when the build is too old, which tells callers to stop. E.g. minimum 1.2.0
    /// against installed 1.1.5 shows notLegitVersionScreen and returns true.
    /// </summary>
    bool CheckIfVersionIsLegit(System.Version minVersion)
    {
        if (minVersion > currentVersion)
        {
            //Impossible de continuer.
            notLegitVersionScreen.SetActive(true);
            UnityEngine.Debug.Log("IMPOSSIBLE DE CONTINUER SI VOUS NE PASSEZ PAS A LA VERSION " + minVersion);
        }
        return minVersion > currentVersion;
    }

    /// <summary>
    /// Loads the connection scene; callers use it once the installed build needs no update.
    /// </summary>
    public void AppIsUpdated()
    {
        SceneManager.LoadScene("ConnexionClientToServer");
    }

    public void RedirectToUpdatePage()
    {
        // Opens whichever store page the last version callback stored, then quits the app.
        Application.OpenURL(urlForUpdate);
        Application.Quit();
    }

    /// <summary>
    /// Linux builds skip any version check and go straight to the connection scene.
    /// </summary>
    IEnumerator CheckForLinuxUpdate()
    {
        // Temporaire
        SceneManager.LoadScene("ConnexionClientToServer");
        yield return null;
    }
}
