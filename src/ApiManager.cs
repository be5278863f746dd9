using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Posts a form of the arguments to the API address plus the path, and hands the reply text to the
/// callback.
/// </summary>
public class ApiManager : MonoBehaviour
{
    public static ApiManager Instance;
    public string apiUrl;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SendRequest(string url, Action<string> callback, SerializableDictionary<string, string> argument)
    {
        StartCoroutine(Post(url, callback, argument));
    }

    /// <summary>
    /// The callback gets the request's own arguments back.
    /// </summary>
    public void SendRequest(string url, Action<string, SerializableDictionary<string, string>> callback, SerializableDictionary<string, string> argument)
    {
        var sent = new SerializableDictionary<string, string>(argument);
        StartCoroutine(Post(url, message => callback(message, sent), argument));
    }

    public void CheckVersion(string url, Action<string> callback, SerializableDictionary<string, string> argument)
    {
        StartCoroutine(Post(url, callback, argument));
    }

    IEnumerator Post(string url, Action<string> callback, SerializableDictionary<string, string> argument)
    {
        // The form is built before the first yield, as callers reuse and clear their dictionary.
        WWWForm form = new WWWForm();
        foreach (var pair in argument) form.AddField(pair.Key, pair.Value);
        // The API knows the caller by the signed-in member's id.
        var gameManager = FindFirstObjectByType<GameManager>();
        if (gameManager && !argument.ContainsKey("idMember")) form.AddField("idMember", gameManager.idMember);

        using (UnityWebRequest request = UnityWebRequest.Post(apiUrl + url, form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                callback(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Request " + url + " failed : " + request.error);
            }
        }
    }
}
