/*
 * Marks a plan card as chosen by showing its circle stroke and border, or as unchosen by hiding
 * both; PayWallManager calls these methods.
 */
using UnityEngine;

public class PlanObject : MonoBehaviour
{
    public PlanProperties planValue;

    public GameObject circleStroke;
    public GameObject border;

    public void SelectPlan()
    {
        circleStroke.SetActive(true);
        border.SetActive(true);
    }

    public void DeselectPlan()
    {
        circleStroke.SetActive(false);
        border.SetActive(false);
    }
}
