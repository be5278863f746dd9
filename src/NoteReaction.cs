using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reaction row of one note, the twin of BrainstormCommentReaction. Child i of this transform
/// shows reactionList[i] of the note.
/// </summary>
public class NoteReaction : MonoBehaviour
{
    public GameObject reactionPrefab;
    public NoteGestion noteGestion;
    NewNoteSystemManager noteSystemManager;

    /// <summary>
    /// With receiveReaction false, toggles the local user's reaction, given as usersId[0], and
    /// sends the note's reactions. With true, builds a row from the server's data.
    /// </summary>
    public void NewLocalReaction(Sprite reactionSprite, List<string> usersId, bool receiveReaction)
    {
        if (!noteSystemManager) noteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        if (!noteGestion) noteGestion = GetComponentInParent<NoteGestion>();
        var reactions = noteGestion.note.reactionListWrapper.reactionList;
        int reactionIndex = noteSystemManager.noteReactions.IndexOf(reactionSprite);

        if (receiveReaction)
        {
            AddRow(reactionSprite, usersId.Count);
            return;
        }

        int i = reactions.FindIndex(r => r.reactionIndex == reactionIndex);
        if (i < 0)
        {
            reactions.Add(new ReactionProperties { reactionIndex = reactionIndex, usersId = new List<string> { usersId[0] } });
            AddRow(reactionSprite, 1);
        }
        else if (!reactions[i].usersId.Contains(usersId[0]))
        {
            reactions[i].usersId.Add(usersId[0]);
            transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = reactions[i].usersId.Count.ToString();
        }
        // Picking a reaction already given takes it back, and the row goes with its last user.
        else if (reactions[i].usersId.Count > 1)
        {
            reactions[i].usersId.Remove(usersId[0]);
            transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = reactions[i].usersId.Count.ToString();
        }
        else
        {
            reactions.RemoveAt(i);
            Destroy(transform.GetChild(i).gameObject);
        }

        var update = new JObject
        {
            ["id"] = noteGestion.note.id,
            ["reactionListWrapper"] = JObject.Parse(JsonUtility.ToJson(noteGestion.note.reactionListWrapper))
        };
        noteSystemManager.SendNote("update note", update.ToString());
    }

    void AddRow(Sprite reactionSprite, int count)
    {
        var row = Instantiate(reactionPrefab, transform);
        row.GetComponentInChildren<TextMeshProUGUI>().text = count.ToString();
        row.GetComponentInChildren<Image>().sprite = reactionSprite;
    }
}
