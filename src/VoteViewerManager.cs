/*
 * Keeps a board's finished votes as clickable icons and replays them. InitializeManager places the
 * board and stores its subjects and title, SetVoteViewerCollector wires the delete button, and
 * each AddIcon button calls Replay with its vote id, which must match an entry in voteViewerDatas.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A board widget that keeps finished votes as icons; clicking one replays that vote.
/// </summary>
public class VoteViewerManager : MonoBehaviour
{
    public int id;
    public Vector2 position;
    public bool isMoving;
    public List<Subject> subjects = new List<Subject>();
    public Transform iconParent;
    public GameObject iconPrefab;
    public TextMeshProUGUI titleText;
    public Button deleteBtn;
    public VoteViewerMovement voteViewerMovement;
    public List<VoteViewerData<Vote>> voteViewerDatas = new List<VoteViewerData<Vote>>();
    VoteViewerCollector collector;

    public void InitializeManager(int id, List<Subject> subjects, Vector2 position, string title)
    {
        this.id = id;
        this.subjects = subjects;
        this.position = position;
        voteViewerMovement.parentRectTransform.anchoredPosition = position;
        SetTitle(title);
    }

    public void SetVoteViewerCollector(VoteViewerCollector voteViewerCollector)
    {
        collector = voteViewerCollector;
        // The lambda reads the id field at click time, so the collector is asked to remove this
        // board under its current id.
        deleteBtn.onClick.AddListener(() => collector.RequestRemoveVoteViewer(id));
    }

    public void SetInteractBtnDel(bool state) => deleteBtn.interactable = state;

    public void SetTitle(string title) => titleText.text = title;

    public void AddIcon(int idVoteViewer, VoteModelType modelType)
    {
        var icon = Instantiate(iconPrefab, iconParent);
        icon.name = modelType + " " + idVoteViewer;
        icon.GetComponentInChildren<TextMeshProUGUI>().text = modelType.ToString();
        icon.GetComponent<Button>().onClick.AddListener(() => Replay(idVoteViewer));
    }

    /// <summary>
    /// Replays the finished vote through the board's VoteViewer.
    /// </summary>
    public void Replay(int idVoteViewer)
    {
        var data = voteViewerDatas.Find(d => d.id == idVoteViewer);
        // Inactive objects are included so a hidden VoteViewer is still found; the subjects passed
        // are this board's, not stored per vote.
        FindFirstObjectByType<VoteViewer>(FindObjectsInactive.Include).Initialize(data.id, subjects, data.results, data.participants, data.modelTypeSelected);
    }
}
