using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads session backgrounds by photo id through the Unsplash explorer and puts each on the
/// entries registered with that id.
/// </summary>
public class GalleryExampleScript : MonoBehaviour
{
    public static List<BrainstormAndimageID> brainstormAndImageID = new List<BrainstormAndimageID>();
    public static int brainstormNumber;

    public static void LoadPhotoById(string photoId, Action<string, Texture2D> callback)
    {
        FindFirstObjectByType<UnsplashExplorer>().LoadPhoto(photoId, texture => callback(photoId, texture));
    }

    public static void OnPhotoLoaded(string photoId, Texture2D texture)
    {
        foreach (var entry in brainstormAndImageID)
            if (entry.imageID == photoId && entry.brainstormInfo)
                entry.brainstormInfo.brainstormImage.texture = texture;
    }
}
