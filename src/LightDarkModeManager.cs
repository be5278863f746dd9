using System;
using SeldeRel.DarkModeDetect;
using UnityEngine;

/// <summary>
/// The light (0) or dark (1) mode, saved in PlayerPrefs "Mode". With no saved choice the system's
/// preference is taken. Every LightDarkObject recolours itself on OnChangeColorMode.
/// </summary>
public class LightDarkModeManager : MonoBehaviour
{
    public static event Action OnChangeColorMode;

    void Awake()
    {
        if (!PlayerPrefs.HasKey("Mode"))
        {
            PlayerPrefs.SetInt("Mode", DarkModeDetector.CurrentMode == Mode.Dark ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public void SetMode(int mode)
    {
        PlayerPrefs.SetInt("Mode", mode);
        PlayerPrefs.Save();
        OnChangeColorMode?.Invoke();
    }

    public void ToggleMode()
    {
        SetMode(PlayerPrefs.GetInt("Mode") == 0 ? 1 : 0);
    }
}
