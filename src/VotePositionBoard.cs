/*
 * A KANO board that reuses VoteOneChoice's panel wiring but places points instead of marking
 * choices. A click is mapped into a square from -1 to 1, stored in the PositionVote and drawn as
 * the member's point. Results draw one point for each PositionVote, keyed by member id, and
 * ShowChoiceUser enlarges the chosen member's point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The KANO board: a click sets the PositionVote's point (from -1 to 1 on each axis), and the
/// results show one point a vote.
/// </summary>
public class VotePositionBoard : VoteOneChoice, IPointerClickHandler
{
    public GameObject pointPrefab;
    public Transform pointParent;
    /// <summary>
    /// Result points by member id. A second vote with the same id replaces the entry, while the
    /// earlier object stays under pointParent until ResetChoice.
    /// </summary>
    readonly Dictionary<string, GameObject> points = new Dictionary<string, GameObject>();
    /// <summary>
    /// The member's own point while voting, replaced on each click.
    /// </summary>
    GameObject myPoint;

    public void OnPointerClick(PointerEventData eventData)
    {
        HandleClick(eventData, gameObject);
    }

    Vector2 ToBoard(Vector2 screen)
    {
        var rect = (RectTransform)transform;
        // The click's offset from the rect's position is divided by half the width and height,
        // then clamped. On a 400x200 rect at (500,300), a click at (600,250) gives (0.5,-0.5), and
        // one at (800,300) clamps to (1,0).
        var local = screen - (Vector2)rect.position;
        return new Vector2(Mathf.Clamp(local.x / (rect.rect.width / 2), -1, 1), Mathf.Clamp(local.y / (rect.rect.height / 2), -1, 1));
    }

    GameObject Place(Vector2 point)
    {
        var rect = (RectTransform)transform;
        var obj = Instantiate(pointPrefab, pointParent);
        // Reverses ToBoard's scaling: (0.5,-0.5) on a 400x200 board lands at (100,-50).
        obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(point.x * rect.rect.width / 2, point.y * rect.rect.height / 2);
        return obj;
    }

    public override void SpawnVote(List<Vote> votes)
    {
        // Earlier points, including myPoint, are cleared first, so results replace what was shown
        // instead of adding to it.
        ResetChoice();
        foreach (var vote in votes)
            if (vote is PositionVote positionVote) points[vote.idUser] = Place(positionVote.voteData);
    }

    public override void ShowChoiceUser(string id, string name)
    {
        // Only scales points, with no name bubble. An id of "-1" matches no point, so every point
        // returns to scale 1.
        foreach (var point in points) point.Value.transform.localScale = point.Key == id ? Vector3.one * 1.5f : Vector3.one;
    }

    public override void ResetChoice()
    {
        // Destroying every child of pointParent also removes myPoint and any points no longer in
        // the dictionary.
        foreach (Transform point in pointParent) Destroy(point.gameObject);
        points.Clear();
        myPoint = null;
    }

    public override void HandleClick(PointerEventData eventData, GameObject objClicked)
    {
        if (voteManager && voteManager.voteTime != VoteTime.VOTING) return;
        var point = ToBoard(eventData.position);
        if (myPoint) Destroy(myPoint);
        myPoint = Place(point);
        // The clamped board point is stored, not the screen position.
        if (votePanel.myVote is PositionVote myVote) myVote.voteData = point;
        votePanel.buttonManager.SetInteractValidateVoteBtn(true);
        votePanel.buttonManager.SetInteractAddCommentBtn(true);
    }
}
