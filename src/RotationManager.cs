using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Follows the screen's orientation. On a turn this object is kept (the original), the scene for
/// the new orientation is loaded, and the new scene's own manager takes the kept state and restores
/// it with Init, so that the scene's objects go on recording into it.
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
        var next = FindObjectsByType<RotationManager>(FindObjectsSortMode.None).First(manager => manager != this && manager.GetType() == GetType());
        foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) field.SetValue(next, field.GetValue(this));
        // Init drops the manager that is not the original: this one.
        original = false;
        next.SendMessage("Init");
        next.rotationStarted = false;
    }
}
