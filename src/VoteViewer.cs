/*
 * Shows a stored vote's results in its own panel, using the VoteManager_Data fields it inherits.
 * Initialize stores the data and prepares the panel without comment controls. It then drops empty
 * rounds, fills the dropdown with one subject name per remaining round and displays the first
 * round.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoteViewer : VoteManager_Data
{
    [Header("Vote Viewer Data")]
    public int id;
    public VotePanel votePanel;

    public void Initialize(int a_id, List<Subject> a_subjects, List<List<Vote>> a_results,List<VoteParticipant> a_participants, VoteModelType a_modelType)
    {
        id = a_id;
        participants = a_participants;
        subjects = a_subjects;
        results = a_results;
        modelTypeSelected = a_modelType;
        
        votePanel.InitializeVote(modelTypeSelected, participants);
        votePanel.commentManager.commentShown.text = "";
        votePanel.buttonManager.ToggleAskCommentBtn(false);
        votePanel.buttonManager.SetInteractShowCommentBtn(false);
        votePanel.gameObject.SetActive(true);

        List<string> subjectNames = new List<string>();
        List<List<Vote>> resultRemove = new List<List<Vote>>();
        foreach (var result in results)
        {
            if (result.Count == 0) resultRemove.Add(result);
            else subjectNames.Add(result[0].subject.name);
        }

        // Removal happens after the loop, because a List cannot change while foreach enumerates
        // it.
        foreach (var result in resultRemove)
        {
            results.Remove(result);
        }
        
        votePanel.SetDropDown(subjectNames);
        votePanel.ToggleDdSubject(true);
        votePanel.ResetVote(modelTypeSelected);
        // Shows the first remaining round, so results must hold at least one non-empty round with
        // a first vote.
        votePanel.ShowResults(modelTypeSelected, participants, results[0]);
        votes = results[0];
        votePanel.currentSubject = results[0][0].subject;
    }
}
