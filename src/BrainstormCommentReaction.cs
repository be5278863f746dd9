/*
 * Keeps one comment's reaction row, a child object per reaction, in step with the reaction list
 * stored in the comment's properties, both from local clicks and from server updates. The row and
 * the list share positions: child i of this transform shows list entry i, so every add or remove
 * touches both at the same index. Server changes come through NewServerReaction, which picks add,
 * update or remove. A local click goes through NewReaction, which toggles the clicking user in or
 * out of a reaction and then sends the whole reaction state with SendReaction over the WS_Client.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrainstormCommentReaction : MonoBehaviour
{
    [SerializeField] private BrainstormCommentObject commentObject;
    private BrainstormCommentsManager brainstormCommentsManager;
    public GameObject reactionPrefab;
    private WS_Client client;
    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    /// <summary>
    /// Both lookups happen here, but NewReaction and SendReaction repeat them when they are still
    /// unset, since they can run before Start.
    /// </summary>
    private void Start()
    {
        client = FindFirstObjectByType<WS_Client>();
        brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
    }

    public void NewServerReaction(int modificationState, ReactionWrapper reactionReceived)
    {
        switch (modificationState) //-1 -> Remove, 0 -> Update, 1 -> Add
        {
            case -1:
                RemoveReaction(reactionReceived);
             break;
            case 0:
                UpdateReaction(reactionReceived);
                break;
            case 1:
                AddReaction(reactionReceived);
                break;
            default:
                Debug.LogWarning("Invalid modification state : " + modificationState);
                UserLogManager.Instance.AddLog("Invalid modification state : " + modificationState);
                break;
        }
    }
    
    /// <summary>
    /// Adds only the first received reaction whose reactionIndex is not already in the local list,
    /// then returns, so each call adds at most one reaction. The new child is appended last,
    /// matching the list's Add.
    /// </summary>
    private void AddReaction(ReactionWrapper reactionReceived)
    {
        for (int i = 0; i < reactionReceived.reactionList.Count; i++)
        {
            if (!commentObject.properties.reactionListWrapper.reactionList.Any(reactionProperties => reactionReceived.reactionList[i].reactionIndex == reactionProperties.reactionIndex))
            {
                
                commentObject.properties.reactionListWrapper.reactionList.Add(reactionReceived.reactionList[i]);

                // The new row gets its count, sprite and click listener here.
                var ui = Instantiate(reactionPrefab, this.transform);
                var textMesh = ui.GetComponentInChildren<TextMeshProUGUI>();
                ui.GetComponent<Button>().onClick.AddListener(()=>brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(ui.GetComponent<CommentReactionUIObject>().reactionImage.gameObject));
                // reactionIndex is a position in the manager's sprite list, so it picks the icon
                // directly.
                ui.GetComponent<CommentReactionUIObject>().reactionImage.sprite = brainstormCommentsManager.commentReactionSprites[reactionReceived.reactionList[i].reactionIndex];

                // The count shown is the number of users who reacted, e.g. usersId ["a","b"] shows
                // 2.
                var reactionCount = reactionReceived.reactionList[i].usersId.Count;
                textMesh.text = reactionCount.ToString();
                
                return;
            }
        }
    }
    
    
    /// <summary>
    /// Removes the first local reaction whose reactionIndex is missing from the received list, and
    /// the child at the same position, then returns, so one reaction goes per call.
    /// </summary>
    private void RemoveReaction(ReactionWrapper reactionReceived)
    {
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
        {
            if (!reactionReceived.reactionList.Any(reactionProperties => commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex == reactionProperties.reactionIndex))
            {
                commentObject.properties.reactionListWrapper.reactionList.Remove(commentObject.properties.reactionListWrapper.reactionList[i]);
                Destroy(transform.GetChild(i).gameObject);
                return;
            }
        }
    }
    
    /// <summary>
    /// Compares the two lists position by position, so the received list must be in the same order
    /// as the local one and at least as long. Only the first entry whose user count differs is
    /// updated; the local entry then takes the received user list itself.
    /// </summary>
    private void UpdateReaction(ReactionWrapper reactionReceived)
    {
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
        {
            if (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count !=
                reactionReceived.reactionList[i].usersId.Count)
            {
                var textList = transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>();
                textList.text = reactionReceived.reactionList[i].usersId.Count.ToString();
                commentObject.properties.reactionListWrapper.reactionList[i].usersId = reactionReceived.reactionList[i].usersId;
                return;
            }
        }
    }

    /// <summary>
    /// With receiveReaction false this is a local click by the user in userId[0]: if that user
    /// already reacted with this sprite they are removed, otherwise added, and a reaction that
    /// reaches zero users is deleted. Every local path ends in SendReaction. With receiveReaction
    /// true it only builds a row for a reaction from the server, showing userId.Count.
    /// </summary>
    public void NewReaction(Sprite reactionSprite, List<string> userId, bool receiveReaction)
    {
        if (!receiveReaction)
        {
            if (commentObject.properties.reactionListWrapper.reactionList.Count > 0) //Si il y a déjà des réactions
            {
                for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++) //On regarde toutes les réactions déjà existentantes
                {
                    // The clicked reaction is matched by the sprite's position in the manager's
                    // sprite list, the same index stored in reactionIndex.
                    if (commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex == brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite))
                    {
                        for (int j = 0; j < commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count; j++)
                        {
                            var userIdString = commentObject.properties.reactionListWrapper.reactionList[i].usersId[j];

                            if (userIdString == userId[0])
                            {
                                // With 3 users, the label becomes 2 and this user is removed; with
                                // only this user, the whole reaction and its row go.
                                if (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count > 1)
                                {
                                    //Il y déjà des réaction, on décrémente que cette membre à posé
                                    var textList = transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>();
                                    textList.text = (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count - 1).ToString();
                                    commentObject.properties.reactionListWrapper.reactionList[i].usersId.Remove(userIdString);
                                }
                                else
                                {
                                    commentObject.properties.reactionListWrapper.reactionList.Remove(commentObject.properties.reactionListWrapper.reactionList[i]);
                                    Destroy(transform.GetChild(i).gameObject);
                                }
                                
                                SendReaction();
                                return;
                            }
                        }
                        //Il y déjà des réaction, on incrémente
                        commentObject.properties.reactionListWrapper.reactionList[i].usersId.Add(userId[0]);
                        
                        var text = transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>();
                        text.text = commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count.ToString();
                        SendReaction();
                        return;
                    }
                }
            }

            //il n'y a pas encore de réactions
            var ui = Instantiate(reactionPrefab, this.transform);
            var textMesh = ui.GetComponentInChildren<TextMeshProUGUI>();
            
            textMesh.text = " 1";

            var reactionProperties = new ReactionProperties();
            reactionProperties.usersId.Add(userId[0]);
            reactionProperties.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite);
            commentObject.properties.reactionListWrapper.reactionList.Add(reactionProperties);
            
            ui.GetComponent<Button>().onClick.AddListener(()=>brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(ui.GetComponent<CommentReactionUIObject>().reactionImage.gameObject));
            ui.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
            
            SendReaction();
        }
        else
        {
            //Reception du serveur
            var ui = Instantiate(reactionPrefab, this.transform);
            var textMesh = ui.GetComponentInChildren<TextMeshProUGUI>();
            textMesh.text = userId.Count.ToString(); //Il il n'y pas encore de réactions

            ui.GetComponent<Button>().onClick.AddListener(()=>brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(ui.GetComponent<CommentReactionUIObject>().reactionImage.gameObject));

            var reactionProperties = new ReactionProperties();
            
            reactionProperties.usersId = userId;
            
            if (!brainstormCommentsManager)
            {
                brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
            }
            
            reactionProperties.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite);
            
            ui.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
        }
    }

    /// <summary>
    /// Sends the full current reaction state of the comment, not just the change. Each (reaction,
    /// user) pair becomes one entry with id_react set to the zero-based sprite position plus one.
    /// Example: index 0 with users ["a","b"] and index 2 with ["a"] give [{1,"a"},{1,"b"},{3,"a"}].
    /// </summary>
    private void SendReaction()
    {
        var dataJson = new JObject
        {
            ["idComment"] = commentObject.properties.idComment,
            ["brainstormCode"] = brainstormCommentsManager.actualBrainstormCode,
        };

        var reacWrapper = new ReactionWrapper();
        reacWrapper.reactionList = commentObject.properties.reactionListWrapper.reactionList;

        JArray jsonArray = new JArray();
            
        // Parcourir toutes les réactions et créer des objets JSON
        foreach (var reactionJson in from reaction in reacWrapper.reactionList from userId in reaction.usersId select new JObject { ["id_react"] = (reaction.reactionIndex+1), ["id_mb"] = userId })
        {
            jsonArray.Add(reactionJson);
        }

        dataJson["reaction"] = jsonArray;
        
        if (!client)
        {
            client = FindFirstObjectByType<WS_Client>();
        }
        
        // The request is sent as the JSON text under the "new comment reaction" name.
        client.CreateRequest("new comment reaction", dataJson.ToString());
        
        argument.Clear();
    }

}
