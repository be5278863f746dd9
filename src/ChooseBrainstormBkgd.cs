/*
 * Steps through a list of background names with wrap-around and shows the current name in a label.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ChooseBrainstormBkgd : MonoBehaviour
{
    public List<string> backgrounds;
    public int i;
    
    public TextMeshProUGUI bkgdTitle;

    public void ChangeBackground(int step)
    {
        // Wraps at both ends: with 3 names, i=2 plus step 1 gives 0, and i=0 plus step -1 gives 2.
        i += step;
        if (i < 0)
        {
            i = backgrounds.Count - 1;
        }
        else if (i > backgrounds.Count - 1)
        {
            i = 0;
        }

        bkgdTitle.text = backgrounds[i];
    }

    public void SetBackground(int index)
    {
        // The index is not checked, so it must lie within the list.
        i = index;
        bkgdTitle.text = backgrounds[i];
    }
    
}
