/*
 * Holds the state of the vote being shown as plain public fields that other classes read and write
 * directly. The setters replace whole values rather than editing them in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The state of the vote in progress: its configuration, participants, round and votes.
/// </summary>
public class VoteManager_Data : MonoBehaviour
{
    public string voteType;
    public VoteModelType modelTypeSelected;
    /// <summary>
    /// Starts at -1, the same value that VoteManager.Reset sets it back to.
    /// </summary>
    public int idVoteViewer = -1;
    public List<VoteParticipant> participants = new List<VoteParticipant>();
    public List<Subject> subjects = new List<Subject>();
    public Phase phase = new Phase();
    public List<Vote> votes = new List<Vote>();
    /// <summary>
    /// One list per finished round.
    /// </summary>
    public List<List<Vote>> results = new List<List<Vote>>();

    public void SetData(string voteType, VoteModelType modelType, List<Subject> subjects, int idVoteViewer)
    {
        this.voteType = voteType;
        modelTypeSelected = modelType;
        // The caller's list is stored as is, not copied, so later edits to it show here.
        this.subjects = subjects;
        this.idVoteViewer = idVoteViewer;
    }

    public void SetPhase(int votePhase, int remakeVotePhase)
    {
        phase = new Phase { votePhase = votePhase, remakeVotePhase = remakeVotePhase };
    }

    /// <summary>
    /// Builds a new List&lt;Vote&gt; holding the same objects. For example, a
    /// List&lt;SingleVote&gt; of 3 votes becomes a List&lt;Vote&gt; of those 3, and later adds to
    /// newVotes do not reach votes.
    /// </summary>
    public void SetVotes<T>(List<T> newVotes) where T : Vote
    {
        votes = newVotes.Cast<Vote>().ToList();
    }

    public void SetResults<T>(List<List<T>> newResults) where T : Vote
    {
        // Each round is converted the same way, in order, so results[i] holds round i's votes;
        // VotePanel.ShowRound reads dropdown entry i as results[i].
        results = newResults.Select(round => round.Cast<Vote>().ToList()).ToList();
    }

    public void SetIdVoteViewer(int id)
    {
        idVoteViewer = id;
    }
}
