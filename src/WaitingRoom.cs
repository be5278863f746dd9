/*
 * Shows who is in the vote's waiting room and which buttons the local user gets. SetParticipants
 * stores the list in the vote manager's data and rebuilds one name row per participant from the
 * prefab, so each call replaces the whole list. The two TurnOn methods switch between the member's
 * join and leave buttons and the organiser's start and close buttons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The vote's waiting room: who has joined, and the buttons of a member (join, leave) or of the
/// organiser (start, close).
/// </summary>
public class WaitingRoom : MonoBehaviour
{
    public VoteManager voteManager;
    public FlexibleAnimationController animationControllerShow;
    public FlexibleAnimationController animationControllerHide;
    public Transform participantParent;
    public GameObject participantPrefab;
    public GameObject joinBtn, leaveBtn, startBtn, closeBtn;

    public void SetParticipants(List<VoteParticipant> participants)
    {
        voteManager.voteManagerData.participants = participants;
        // Unity's Destroy takes effect at the end of the frame, so the old rows still sit beside
        // the new ones until then.
        foreach (Transform child in participantParent) Destroy(child.gameObject);
        foreach (var participant in participants)
            Instantiate(participantPrefab, participantParent).GetComponentInChildren<TextMeshProUGUI>(true).text = participant.name;
    }

    public void TurnOnButtonUser()
    {
        joinBtn.SetActive(true);
        leaveBtn.SetActive(true);
        startBtn.SetActive(false);
        closeBtn.SetActive(false);
    }

    public void TurnOnButtonOrganisator()
    {
        joinBtn.SetActive(false);
        leaveBtn.SetActive(false);
        startBtn.SetActive(true);
        closeBtn.SetActive(true);
    }
}
