using UnityEngine;

public class SettingBtn : MonoBehaviour
{
    public FlexibleAnimationController animationController; // Reference to FlexibleAnimationController
    public BoxCollider2D closeUiView;

    // Public method to toggle panel visibility
    public void TogglePanel()
    {
        // The collider stays enabled exactly while the animation state is on, keeping both in
        // step.
        bool allow = animationController.GetAnimationState(); // Toggle visibility
        animationController.SetAnimationState(!allow);
        closeUiView.enabled = !allow;
    }
}
