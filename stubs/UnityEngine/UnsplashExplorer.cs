// Stand-in for the Unsplash explorer asset: fetches a photo by id from the photo address setting and hands back a Texture2D of its size (blank: nothing is drawn here).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class UnsplashExplorer : MonoBehaviour
{
    /// <summary>The photo address; the id is appended to it.</summary>
    public string photoUrl;

    public void LoadPhoto(string photoId, Action<Texture2D> onLoaded) => StartCoroutine(Load(photoId, onLoaded));

    IEnumerator Load(string photoId, Action<Texture2D> onLoaded)
    {
        using (var request = UnityWebRequest.Get(photoUrl + photoId))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Photo " + photoId + " not loaded : " + request.error);
                yield break;
            }
            var png = request.downloadHandler.data;
            // The PNG header's IHDR chunk holds the width and height, big-endian, from byte 16.
            if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
            {
                Debug.LogError("Photo " + photoId + " is not a PNG image");
                yield break;
            }
            int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            onLoaded(new Texture2D(width, height) { name = photoId });
        }
    }
}
