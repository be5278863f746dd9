using System;
using UnityEngine;

/// <summary>
/// Shows or hides its panel. There is no animator: the change plays over a few frames, during
/// which IsPlaying is true; a hidden panel is switched off when it ends.
/// </summary>
public class FlexibleAnimationController : MonoBehaviour
{
    public GameObject panel;
    public int animationFrames = 3;
    /// <summary>
    /// For a hide animation: playing it (true) takes the panel away.
    /// </summary>
    public bool hidesPanel;

    bool state;
    bool startState;
    int framesLeft;
    Action<bool> onAnimationEnd;

    GameObject Panel => panel ? panel : gameObject;

    void Awake()
    {
        state = startState = Panel.activeSelf != hidesPanel;
    }

    void Update()
    {
        if (framesLeft == 0 || --framesLeft > 0) return;
        Panel.SetActive(state != hidesPanel);
        onAnimationEnd?.Invoke(state);
        onAnimationEnd = null;
    }

    public bool GetAnimationState() => state;

    public bool IsPlaying() => framesLeft > 0;

    public void SetAnimationState(bool show) => SetAnimationState(show, null);

    /// <summary>
    /// The callback gets the new state once the animation has played.
    /// </summary>
    public void SetAnimationState(bool show, Action<bool> callback)
    {
        state = show;
        onAnimationEnd = callback;
        if (show != hidesPanel) Panel.SetActive(true);
        framesLeft = Math.Max(1, animationFrames);
    }

    public void ToggleAnimation() => SetAnimationState(!state);

    public void Reset()
    {
        framesLeft = 0;
        onAnimationEnd = null;
        state = startState;
        Panel.SetActive(startState != hidesPanel);
    }
}
