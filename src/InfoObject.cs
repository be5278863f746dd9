/*
 * Shows one plan feature value as exactly one of four indicators: a yes mark, a no mark, an
 * infinity mark or a number text.
 */
using UnityEngine;
using TMPro;
public class InfoObject : MonoBehaviour
{
    public InfoProperties infoValue;

    public GameObject yes;
    public GameObject no;
    public GameObject infinity;
    public TextMeshProUGUI intValue;

    public void SetValue(string infoValue)
    {
        // All four are hidden first, so switching the value never leaves two indicators visible.
        ResetObject();

        // Only the exact string "unlimited" gets the infinity mark; any other string, such as
        // "10", is shown as text.
        if(infoValue == "unlimited")
        {
            infinity.SetActive(true);
            return;
        }

        intValue.text = infoValue;
        intValue.gameObject.SetActive(true);
    }

    public void SetValue(bool infoValue)
    {
        ResetObject();
        if (infoValue) 
        {
            yes.SetActive(true);
            return;
        }

        no.SetActive(true);
        return;
    }

    void ResetObject()
    {
        yes.SetActive(false);
        no.SetActive(false);
        infinity.SetActive(false);
        intValue.gameObject.SetActive(false);
    }
}
