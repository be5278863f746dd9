/*
 * Keeps a light and a dark value of each kind (colours, icons, complex images) for one object, and
 * one empty virtual hook for each Type value. Nothing here reads objectType, sets the next fields
 * or calls a hook, so derived classes decide which hook runs and when.
 */
using UnityEngine;

/// <summary>
/// Base of an object that takes its colours, icons or images from the light or dark mode.
/// </summary>
public class LightDarkObject : MonoBehaviour
{
    /// <summary>
    /// Ten values, one for each Change...Mode hook below.
    /// </summary>
    public enum Type { Text, Image, Camera, RawImage, Icon, Sprite, Shadow, Text3D, Outline, ComplexImage }

    [Header("Mode")]
    public Type objectType;
    /// <summary>
    /// Protected and never set here, like nextColor, nextIcon and nextImage; only derived code
    /// gives them a value.
    /// </summary>
    protected int currentMode;

    [Header("Colors")]
    public Color LightColor = Color.white;
    public Color darkColor = Color.black;
    protected Color nextColor;

    [Header("Sprites")]
    public Sprite lightIcon;
    public Sprite darkIcon;
    public Sprite complexImageLight;
    public Sprite complexImageDark;
    protected Sprite nextIcon;
    protected Sprite nextImage;

    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    protected virtual void ChangeTextMode() { }
    protected virtual void ChangeText3DMode() { }
    protected virtual void ChangeImageMode() { }
    protected virtual void ChangeRawImageMode() { }
    protected virtual void ChangeCameraMode() { }
    protected virtual void ChangeIconMode() { }
    protected virtual void ChangeSpriteMode() { }
    protected virtual void ChangeShadowMode() { }
    protected virtual void ChangeOutlineMode() { }
    protected virtual void ChangeComplexImageMode() { }
}
