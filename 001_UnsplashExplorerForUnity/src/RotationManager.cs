using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Follows the screen's orientation. On a turn this object is kept (the original), the scene for
/// the new orientation is loaded, and the kept object's Init restores the state in it.
/// </summary>
public class RotationManager : MonoBehaviour
{
    public bool original;
    public bool rotationStarted;
    public string landscapeScene;
    public string portraitScene;

    bool portrait;

    protected virtual void Start()
    {
        portrait = Screen.width < Screen.height;
    }

    protected virtual void Update()
    {
        if ((Screen.width < Screen.height) == portrait) return;
        portrait = !portrait;
        OnOrientationChanged(portrait ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft);
    }

    protected virtual void OnOrientationChanged(ScreenOrientation orientation)
    {
        original = true;
        rotationStarted = true;
        DontDestroyOnLoad(gameObject);
        SceneManager.LoadScene(orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown ? portraitScene : landscapeScene);
        StartCoroutine(RestoreAfterLoad());
    }

    IEnumerator RestoreAfterLoad()
    {
        // The new scene is built at the end of this frame and started in the next one.
        yield return null;
        SendMessage("Init");
        rotationStarted = false;
    }
}
