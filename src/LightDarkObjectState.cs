using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LeTai.TrueShadow;


/// <summary>
/// Variant of LightDarkObject that can switch to a second pair of light/dark colors. Only the Text
/// and Image handlers read secondState; every other type ignores it.
/// </summary>
public class LightDarkObjectState : LightDarkObject
{
    bool secondState = false;

    /*------------------ Second Color -------------------*/
    [Header("Second Color")]
    [SerializeField]
    protected Color secondDarkColor;

    [SerializeField]
    protected Color secondLightColor;

    /// <summary>
    /// Only stores the flag. Nothing is repainted until the next mode change event or the next
    /// OnEnable.
    /// </summary>
    public void SetState(bool state)
    {
        secondState = state;
    }

    public Color GetSecondLightColor()
    {
        return secondLightColor;
    }

    public Color GetSecondDarkColor()
    {
        return secondDarkColor;
    }

    /// <summary>
    /// Each type applies the current mode right away and then subscribes, so an object enabled
    /// after a mode switch still shows the right colors.
    /// </summary>
    override protected void OnEnable()
    {
        switch (objectType)
        {
            case Type.Text:
                ChangeTextMode();
                LightDarkModeManager.OnChangeColorMode += ChangeTextMode;
                break;

            case Type.Image:
                ChangeImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeImageMode;
                break;

            case Type.Camera:
                ChangeCameraMode();
                LightDarkModeManager.OnChangeColorMode += ChangeCameraMode;
                break;

            case Type.RawImage:
                ChangeRawImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeRawImageMode;
                break;

            case Type.Icon:
                ChangeIconMode();
                LightDarkModeManager.OnChangeColorMode += ChangeIconMode;
                break;

            case Type.Sprite:
                ChangeSpriteMode();
                LightDarkModeManager.OnChangeColorMode += ChangeSpriteMode;
                break;

            case Type.Shadow:
                ChangeShadowMode();
                LightDarkModeManager.OnChangeColorMode += ChangeShadowMode;
                break;

            case Type.Text3D:
                ChangeText3DMode();
                LightDarkModeManager.OnChangeColorMode += ChangeText3DMode;
                break;

            case Type.Outline:
                ChangeOutlineMode();
                LightDarkModeManager.OnChangeColorMode += ChangeOutlineMode;
                break;
            case Type.ComplexImage:
                ChangeComplexImageMode();
                LightDarkModeManager.OnChangeColorMode += ChangeComplexImageMode;
                break;
        }
    }

    /// <summary>
    /// Must remove the same handler that OnEnable added. If objectType changes while enabled, the
    /// old handler stays subscribed.
    /// </summary>
    protected override void OnDisable()
    {
        switch (objectType)
        {
            case Type.Text:
                LightDarkModeManager.OnChangeColorMode -= ChangeTextMode;
                break;

            case Type.Image:
                LightDarkModeManager.OnChangeColorMode -= ChangeImageMode;
                break;

            case Type.Camera:
                LightDarkModeManager.OnChangeColorMode -= ChangeCameraMode;
                break;

            case Type.RawImage:
                LightDarkModeManager.OnChangeColorMode -= ChangeRawImageMode;
                break;

            case Type.Icon:
                LightDarkModeManager.OnChangeColorMode -= ChangeIconMode;
                break;

            case Type.Sprite:
                LightDarkModeManager.OnChangeColorMode -= ChangeSpriteMode;
                break;

            case Type.Shadow:
                LightDarkModeManager.OnChangeColorMode -= ChangeShadowMode;
                break;

            case Type.Text3D:
                LightDarkModeManager.OnChangeColorMode -= ChangeText3DMode;
                break;

            case Type.Outline:
                ChangeOutlineMode();
                LightDarkModeManager.OnChangeColorMode -= ChangeOutlineMode;
                break;
            case Type.ComplexImage:
                LightDarkModeManager.OnChangeColorMode -= ChangeComplexImageMode;
                break;
        }
    }

    /// <summary>
    /// A missing "Mode" key reads as 0, so light colors are the default. Any nonzero value counts
    /// as dark mode.
    /// </summary>
    override protected void ChangeTextMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = secondState ? // When we need to change the color of the current object with a second state color.
                    currentMode == 0 ? secondLightColor : // Then if it's LIGHT MODE we set the color to the state LIGHT MODE color.
                    secondDarkColor : // Or we set it to the DARK MODE color.
                    currentMode == 0 ? LightColor : // Else, if it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        // Requires a TextMeshProUGUI on the same GameObject.
        gameObject.GetComponent<TextMeshProUGUI>().color = nextColor;
    }

    override protected void ChangeText3DMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        // TextMeshPro is the world-space text component, unlike the UI one used for Type.Text.
        gameObject.GetComponent<TextMeshPro>().color = nextColor;
    }

    override protected void ChangeImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = secondState ? // When we need to change the color of the current object with a second state color.
                    currentMode == 0 ? secondLightColor : // Then if it's LIGHT MODE we set the color to the state LIGHT MODE color.
                    secondDarkColor : // Or we set it to the DARK MODE color.
                    currentMode == 0 ? LightColor : // Else, if it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        gameObject.GetComponent<Image>().color = nextColor;
    }

    override protected void ChangeRawImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        gameObject.GetComponent<RawImage>().color = nextColor;
    }

    override protected void ChangeCameraMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        // This is the clear color, which only shows when the camera clears to a solid color.
        gameObject.GetComponent<Camera>().backgroundColor = nextColor;
    }

    /// <summary>
    /// Swaps both the sprite and its tint, so an Image must be present.
    /// </summary>
    override protected void ChangeIconMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextIcon = currentMode == 0 ? lightIcon : darkIcon;
        gameObject.GetComponent<Image>().sprite = nextIcon;

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor;  // Or we set it to the defined DARK MODE color.

        gameObject.GetComponent<Image>().color = nextColor;
    }

    override protected void ChangeSpriteMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        gameObject.GetComponent<SpriteRenderer>().color = nextColor;
    }

    override protected void ChangeShadowMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        // All TrueShadow components are fetched because one object can carry several.
        TrueShadow[] allShadows = gameObject.GetComponents<TrueShadow>();

        foreach (TrueShadow shadow in allShadows)
        {
            // Only inset shadows are recolored. Drop shadows keep their own color.
            if (shadow.Inset)
            {
                shadow.Color = currentMode == 0 ? LightColor : darkColor;
            }
        }
    }

    override protected void ChangeOutlineMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        nextColor = currentMode == 0 ? LightColor : // If it's LIGHT MODE we set the color to the defined LIGHT MODE color.
                    darkColor; // Or we set it to the defined DARK MODE color.

        gameObject.GetComponent<Outline>().effectColor = nextColor;
    }

    override protected void ChangeComplexImageMode()
    {
        currentMode = PlayerPrefs.GetInt("Mode");

        // Only the sprite changes; the Image color is left as it is.
        nextImage = currentMode == 0 ? complexImageLight : complexImageDark;
        gameObject.GetComponent<Image>().sprite = nextImage;
    }
}
