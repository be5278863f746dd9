/*
 * One clickable choice of a vote: clicks go to the VoteOneChoice on its parent, which handles
 * selection, while this component keeps the choice's vote count, animates that count upward and
 * animates its border thickness.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VoteChoice : MonoBehaviour, IPointerClickHandler
{
    public bool clicked = false;
    private int nbVote;

    public TextMeshProUGUI nbVoteTxt;
    Coroutine cor;

    public RectTransform rtParent;
    public RectTransform rt;

    public FlexibleAnimationController animationController;

    private void Start()
    {
        // A square half the smaller side of rtParent, e.g. a 400×300 parent gives 150×150.
        var minSize = Mathf.Min(rtParent.rect.width, rtParent.rect.height)/2;
        rt.sizeDelta = new Vector2(minSize, minSize);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        transform.parent.GetComponent<VoteOneChoice>().HandleClick(eventData, gameObject);
    }

    public void UpdTxt()
    {
        StartCoroutine(ChangeText());
    }

    IEnumerator ChangeText()
    {
        nbVoteTxt.transform.localScale = Vector3.one;
        // Counts from 0 up to nbVote, one step every 0.05 s, growing the text by 0.1 per step up
        // to a cap of 2 reached at step 10; nbVote 3 ends at scale 1.3.
        for (int i = 0; i < nbVote+1; i++)
        {
            nbVoteTxt.transform.localScale = Vector3.one * Mathf.Min(2, 1f + 0.1f * i);
            nbVoteTxt.text = i.ToString();
            yield return new WaitForSeconds(0.05f);
        }
    }

    public int GetNbVote() { return nbVote; }

    public void SetNbVote(int nbVote) { this.nbVote = nbVote; }

    public void ManageBorder(int finalSize)
    {
        // Stopping the running lerp keeps two border animations from fighting over the same value.
        if (cor != null) StopCoroutine(cor);
        cor = StartCoroutine(ChangeBorderSize(finalSize));
    }


    IEnumerator ChangeBorderSize(int finalSize)
    {
        Image img = GetComponent<Image>();
        // Growing moves 5% of the remaining gap each frame and shrinking 10%, so shrinking settles
        // faster.
        float timeLerp = finalSize > img.pixelsPerUnitMultiplier ? 0.05f : 0.1f;
        while (Mathf.Abs(img.pixelsPerUnitMultiplier - finalSize) > 0.01f)
        {
            img.pixelsPerUnitMultiplier = Mathf.Lerp(img.pixelsPerUnitMultiplier, finalSize, timeLerp);
            yield return null; // Attendre le prochain frame
        }

        img.pixelsPerUnitMultiplier = finalSize; // Assurer qu'on atteint la valeur exacte après la boucle
    }
}
