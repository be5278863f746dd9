/*
 * Shows the comments of the open brainstorm board, keeps them in step with confirmed changes, and
 * sends the member's own new comments, edits and deletes. Local actions (CommentInteraction,
 * TryDeleteCommentOnBdd) send requests through ApiManager. Each response callback passes the
 * returned JSON to ws.CreateRequest. Create and delete responses then run CheckNewCommentReceived
 * or CheckCommentToDelete, while the update response rewrites actualComment directly. The Check…
 * handlers scan brainstormGrid for the board with the matching code and update its
 * BrainstormInfo.commentsList. They touch the comment objects under commentParent only when that
 * board is the open one. actualBrainstorm, actualComment and actualCommentProperties are shared
 * state that each step sets before the next one reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using tools;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

public class BrainstormCommentsManager : MonoBehaviour
{
    /// <summary>
    /// Every confirmed create, update and delete is passed to ws.CreateRequest with the returned
    /// JSON; SwitchBrainstormGrid also reads its lobbyManager.
    /// </summary>
    public WS_Client ws;
    /// <summary>
    /// Start replaces any Inspector value with the first GameManager in the scene; its idMember is
    /// stamped on locally built comments.
    /// </summary>
    public GameManager gameManager;

    /// <summary>
    /// Shared request parameters; each request clears it before adding keys, so no key from the
    /// previous request carries over.
    /// </summary>
    private SerializableDictionary<string, string> argument = new();

    [Header("--Properties--")] 
    public string actualBrainstormCode;
    /// <summary>
    /// Only CreateComment(false) increments it, and the new value becomes that comment's idComment.
    /// </summary>
    public int commentCounter;
    
    [Header("--Objects--")]
    public GameObject brainstormGrid;
    /// <summary>
    /// Holds one instantiated object per displayed comment; CheckNewReactionReceived and
    /// CheckCommentToDelete address them by child index, which relies on child order matching
    /// commentsList order.
    /// </summary>
    public GameObject commentParent;
    public ScrollRectEx scrollRect;
    public GameObject commentPrefab;
    public SetCommentMenu commentAction;
    public GameObject moreOptionPanel;
    /// <summary>
    /// The open board object; CreateComment appends to its BrainstormInfo.commentsList and
    /// DeleteComment removes from it.
    /// </summary>
    public GameObject actualBrainstorm;
    /// <summary>
    /// Comment object that the next edit or delete acts on; ModifyComment and DeleteComment read
    /// it.
    /// </summary>
    public GameObject actualComment;
    /// <summary>
    /// Properties of the comment being built or changed; CreateComment reads this field, so callers
    /// set it before each call.
    /// </summary>
    public BrainstormCommentProperties actualCommentProperties;
    public TMP_InputField commentsInputField;

    [Header("--Booleans--")]
    public bool modifyAComment;
    /// <summary>
    /// When true, the next created comment carries baseCommentId as idParentComment, and
    /// baseCommentForAnswer is the quoted text shown in the reply layout.
    /// </summary>
    public bool answerToComment;
    public string baseCommentForAnswer;
    public string baseCommentId;

    /// <summary>
    /// Indexed by ReactionProperties.reactionIndex, which is the server's id_react minus 1, so
    /// id_react 1 picks the first sprite.
    /// </summary>
    public List<Sprite> commentReactionSprites;

    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// Makes the given board the open one and destroys the comment objects on screen; the board's
    /// stored commentsList is left as it is.
    /// </summary>
    public void ClickOnBrainstorm(string  brainstormCode, GameObject brainstormObject)
    {
        actualBrainstormCode = brainstormCode;
        actualBrainstorm = brainstormObject;
        for (int i = commentParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(commentParent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the open board's comments from a JSON array: objects on screen are destroyed,
    /// actualBrainstorm's commentsList is emptied, and each element becomes
    /// BrainstormCommentProperties drawn through CreateComment(true), which appends it to the list
    /// again.
    /// </summary>
    public void CommentsReceived(string brainstormComments)
    {
        var comments = JArray.Parse(brainstormComments).Select(brainstorm => brainstorm.ToString()).ToList();
        ClearComments();
        // The null check lets the objects be cleared even when no board object is set.
        if (actualBrainstorm) actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.Clear();
        foreach (var comment in comments)
        {
            var json = JObject.Parse(comment);
            BrainstormCommentProperties tempComment = new BrainstormCommentProperties();
            tempComment.idMember = json["idMember"]?.ToString();
            tempComment.idComment = json["idComment"]?.ToString();
            tempComment.lastname = json["lastname"]?.ToString();
            tempComment.firstname = json["firstname"]?.ToString();
            tempComment.comment = json["comment"]?.ToString();
            tempComment.dateComment = json["dateComment"]?.ToString();
            tempComment.idParentComment = json["idParentComment"]?.ToString();
            // Reactions arrive as {id_react, id_mb} rows and are grouped into one
            // ReactionProperties per reaction holding the member ids that gave it; the "[]" test
            // compares text, and only a non-empty array replaces reactionListWrapper.
            if(json["reaction"]?.ToString() != "[]")
            {
                var reactions = JArray.Parse(json["reaction"].ToString());
                var tempReactionsList = new List<ReactionProperties>();
                foreach (var reactionJson in reactions)
                {
                    var reaction = JObject.Parse(reactionJson.ToString());
                    // Example: rows (1,"5"), (1,"7"), (1,"5"), (2,"5") give reactionIndex 0 with
                    // users 5 and 7, and reactionIndex 1 with user 5; the repeated (1,"5") is
                    // dropped by the Contains check.
                    if (tempReactionsList.Count > 0)
                    {
                        var found = false;
                        // Only the first group with this index is looked at, since both paths
                        // through the loop body break.
                        var sameReactionIndex = tempReactionsList.Where(reactProp => reactProp.reactionIndex == ((int)reaction["id_react"]-1));
                        foreach (var sameReaction in sameReactionIndex)
                        {
                            found = true;
                            if (sameReaction.usersId.Contains(reaction["id_mb"]?.ToString()))
                            {
                                break;
                            }
                            sameReaction.usersId.Add(reaction["id_mb"]?.ToString());
                            break;
                        }
                        if (!found)
                        {
                            tempReactionsList.Add(new ReactionProperties()
                            {
                                reactionIndex = (int)reaction["id_react"]-1,
                                usersId = new List<string>() { reaction["id_mb"]?.ToString()}
                            });
                        }
                    }
                    else
                    {
                        tempReactionsList.Add(new ReactionProperties()
                        {
                            reactionIndex = (int)reaction["id_react"]-1,
                            usersId = new List<string>(){reaction["id_mb"]?.ToString()}
                        });
                    }
                }
                tempComment.reactionListWrapper = new ReactionWrapper()
                {
                    reactionList = tempReactionsList,
                };
            }
            // CreateComment reads the comment through this shared field, so it is assigned right
            // before each call.
            actualCommentProperties = tempComment;
            CreateComment(true);
        }
    }

    private void ClearComments()
    {
        // Destroy takes effect at the end of the frame, so the children still count in childCount
        // and keep their indexes until then.
        for (int i = commentParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(commentParent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Sends the input field's text either as an edit of actualComment or as a new comment, which
    /// is a reply when answerToComment is set; an empty field sends nothing. The parameters read
    /// the text before ResetInputField clears it.
    /// </summary>
    public void CommentInteraction()
    {
        if (commentsInputField.text.Length > 0)
        {
            if (modifyAComment)
            {
                // The edited text is shown at once; CommentUpdatedOnBDD writes the server's
                // version over it when the response arrives.
                ModifyComment(false);
                argument.Clear();
                argument.Add("brainstormCode", actualBrainstormCode);
                argument.Add("comment", commentsInputField.text);
                argument.Add("idComment", actualComment.GetComponent<BrainstormCommentObject>().properties.idComment);
                ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/update.php", CommentUpdatedOnBDD, argument);
                modifyAComment = false;
            }
            else
            {
                argument.Clear();
                argument.Add("idBrainstorm", actualBrainstorm.GetComponent<BrainstormInfo>().properties.idBrainstorm.ToString());
                argument.Add("comment", commentsInputField.text);
                if (answerToComment)
                    argument.Add("idParentComment", baseCommentId);
                // No comment object is made here; it appears once the create response reaches
                // CommentCreatedOnBDD and, through it, CheckNewCommentReceived.
                ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/create.php", CommentCreatedOnBDD, argument);
                answerToComment = false;
            }
            ResetInputField();
        }

    }
    
    /// <summary>
    /// Instantiates a comment object under commentParent and fills it from one of two sources. With
    /// receiveComment false it uses the input field, with commentCounter as idComment and the reply
    /// fields; with true it uses actualCommentProperties as received. Either way the properties go
    /// into actualBrainstorm's commentsList unless an entry with that idComment is already listed.
    /// </summary>
    private void CreateComment(bool receiveComment)
    {
        actualComment = Instantiate(commentPrefab, commentParent.transform);
        SetEventTrigger();
        var commentScript = actualComment.GetComponent<BrainstormCommentObject>();
        var infoScript = actualBrainstorm.GetComponent<BrainstormInfo>();
        if (!receiveComment)
        {
            commentCounter++;
            // actualCommentProperties becomes the object's own properties instance, so the
            // assignments below fill the object's data.
            actualCommentProperties = commentScript.properties;
            if (answerToComment)
            {
                commentScript.answerComment.SetActive(true);
                commentScript.classicComment.SetActive(false);
                commentScript.textToAnswer.text = baseCommentForAnswer;
                commentScript.answerCommentText.text = commentsInputField.text;
                actualCommentProperties.commentToAnswer = baseCommentForAnswer;
                actualCommentProperties.answerComment = true;
                actualCommentProperties.idParentComment = baseCommentId;
                actualComment.GetComponent<TMPSizeFitter>().isAnswer = true;
                answerToComment = false;
            }
            else
            {
                commentScript.classicCommentText.text = commentsInputField.text;
            }

            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            actualCommentProperties.idMember = gameManager.idMember;
            actualCommentProperties.idComment = commentCounter.ToString();
            actualCommentProperties.brainstormCode = actualBrainstormCode;
            actualCommentProperties.comment = commentsInputField.text;
            ResetInputField();
        }
        else
        {
            //Chech if comment is answer 
            if (actualCommentProperties.idParentComment != "")
            {
                commentScript.answerComment.SetActive(true);
                commentScript.classicComment.SetActive(false);
                // The quote comes from the parent's object on screen, so the parent is drawn
                // before its replies for the quote to be found.
                commentScript.textToAnswer.text = SearchParentComment(actualCommentProperties.idParentComment);
                commentScript.answerCommentText.text = actualCommentProperties.comment;
                commentScript.answerName.text = actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
                actualCommentProperties.answerComment = true;
                actualComment.GetComponent<TMPSizeFitter>().isAnswer = true;
            }
            else
            {
                commentScript.classicCommentText.text = actualCommentProperties.comment;
                commentScript.classicName.text = actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
            }
            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            // Each reaction group adds its sprite and member ids to the object's
            // BrainstormCommentReaction; reactionIndex has to lie within commentReactionSprites.
            if(actualCommentProperties.reactionListWrapper.reactionList.Count > 0)
            {
                foreach (var reaction in actualCommentProperties.reactionListWrapper.reactionList)
                {
                    commentScript.GetComponentInChildren<BrainstormCommentReaction>().NewReaction(commentReactionSprites[reaction.reactionIndex], reaction.usersId, true);
                }
            }
            // The object holds the same instance that goes into commentsList, so a change made
            // through either reference is seen by both.
            commentScript.properties = actualCommentProperties;
        }

        // Entries added here stay unique by idComment, though the object above is created in every
        // case.
        if (infoScript.commentsList.Count != 0)
        {
            if (infoScript.commentsList.All(comment => comment.idComment != actualCommentProperties.idComment))
            {
                infoScript.commentsList.Add(actualCommentProperties);
            }
        }
        else
        {
            infoScript.commentsList.Add(actualCommentProperties);
        }
    }
    
    /// <summary>
    /// The create response is passed to ws and then parsed by JsonUtility, which fills fields whose
    /// names match the JSON keys. It is drawn only if its brainstormCode is the open board's.
    /// </summary>
    private void CommentCreatedOnBDD(string commentProperties)
    {
        ws.CreateRequest("new brainstorm comment", commentProperties);
        var commentProps = JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        CheckNewCommentReceived(commentProps);
    }
    
    /// <summary>
    /// The parsed response replaces actualCommentProperties, and its text is written into
    /// actualComment, the comment that was being edited.
    /// </summary>
    private void CommentUpdatedOnBDD(string commentProperties)
    {
        ws.CreateRequest("update brainstorm comment", commentProperties);
        var commentProps = JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        actualCommentProperties = commentProps;
        ModifyComment(true);
    }
    
    /// <summary>
    /// Puts the delete response under "comments" beside the open board's code. The value is stored
    /// as a string, which CheckCommentToDelete parses again as a JSON array of objects that each
    /// carry idComment.
    /// </summary>
    private void CommentDestroyOnBdd(string commentsDestroyed)
    {
        JObject txt = new JObject
        {
            ["brainstormCode"] = actualBrainstormCode,
            ["comments"] = commentsDestroyed,
        };
        ws.CreateRequest("delete brainstorm comment", txt.ToString());
        CheckCommentToDelete(txt.ToString());
    }

    /// <summary>
    /// Builds the quote shown above a reply from the first active BrainstormCommentObject in the
    /// loaded scenes whose idComment equals parentId. The quote is firstname and lastname joined
    /// with no space, then the first two words in quotes; Ann Lee's "good idea here" gives AnnLee
    /// "good idea ...". A one-word comment gets an empty second word, and null is returned when
    /// nothing matches.
    /// </summary>
    private string SearchParentComment (string parentId)
    {
        var comment = UnityEngine.Object.FindObjectsByType<BrainstormCommentObject>(FindObjectsSortMode.None)
            .Where(commentObject => commentObject.properties.idComment == parentId)
            .Select(commentObject => new { commentObject, words = commentObject.properties.comment.Split(" ") })
            .Select(split => new { split, commentCrop = " \"" + split.words[0] + " " + split.words.ElementAtOrDefault(1) + " ...\"" })
            .Select(cropped => cropped.split.commentObject.properties.firstname + cropped.split.commentObject.properties.lastname + cropped.commentCrop)
            .FirstOrDefault();
        return comment;
    }

    /// <summary>
    /// Writes new text into whichever text field of actualComment is active, the classic one or the
    /// reply one. receiveComment true takes the server's text and false takes the input field's.
    /// actualCommentProperties.comment is then copied from what is shown.
    /// </summary>
    private void ModifyComment(bool receiveComment)
    {
        if (actualComment.GetComponent<BrainstormCommentObject>().classicComment.activeSelf)
        {
            actualComment.GetComponent<BrainstormCommentObject>().classicCommentText.text = receiveComment
                ? actualCommentProperties.comment
                : commentsInputField.text;
            actualCommentProperties.comment =
                actualComment.GetComponent<BrainstormCommentObject>().classicCommentText.text;
        }
        else
        {
            actualComment.GetComponent<BrainstormCommentObject>().answerCommentText.text = receiveComment
                ? actualCommentProperties.comment
                : commentsInputField.text;
            actualCommentProperties.comment =
                actualComment.GetComponent<BrainstormCommentObject>().answerCommentText.text;
        }
    }

    /// <summary>
    /// Hides the option panel and comment menu, then asks for deletion of actualCommentProperties'
    /// comment; the response goes to CommentDestroyOnBdd.
    /// </summary>
    public void TryDeleteCommentOnBdd()
    {
        moreOptionPanel.SetActive(false);
        commentAction.gameObject.SetActive(false);
        argument.Clear();
        argument["idBrainstorm"] = actualBrainstorm.GetComponent<BrainstormInfo>().properties.idBrainstorm.ToString();
        argument["idComment"] = actualCommentProperties.idComment;
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/delete.php", CommentDestroyOnBdd, argument);
    }
    
    /// <summary>
    /// Removes the properties instance held by actualComment from the open board's list and
    /// destroys the object; with receiveComment false it first sends SendDeleteComment.
    /// </summary>
    private void DeleteComment(bool receiveComment)
    {
        if (!receiveComment)
        {
            SendDeleteComment();
        }
        actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.Remove(actualComment.GetComponent<BrainstormCommentObject>().properties);
        Destroy(actualComment);
    }
    
    /// <summary>
    /// Adds two PointerEnter listeners to the new comment's EventTrigger: one shows the menu at its
    /// menuAnchor, the other checks what the member may do with it. The prefab needs a PointerEnter
    /// entry, since Find returns null otherwise.
    /// </summary>
    private void SetEventTrigger()
    {
        // Copied to a local so each listener keeps its own comment after actualComment moves on to
        // the next one.
        var localComment = actualComment;
        // SelectComment
        EventTrigger.Entry selectComment =
            localComment.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerEnter);

        // Show comment menu 
        selectComment.callback.AddListener
        (
            delegate {
                commentAction.ShowCommentMenu(localComment.GetComponent<BrainstormCommentObject>().menuAnchor);
            }
        );
        
        // Check comment accessibility 
        selectComment.callback.AddListener
        (
            delegate {
                commentAction.CheckCommentAccessibility(localComment.GetComponent<BrainstormCommentObject>());
            }
        );
    }

    /// <summary>
    /// Draws a confirmed comment only when its board is on brainstormGrid and is the open one; for
    /// any other board nothing is stored. The scan stops at the first board with that code.
    /// </summary>
    public void CheckNewCommentReceived (BrainstormCommentProperties newComment)
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            if (!brainstormGrid.transform.GetChild(i).GetComponent<BrainstormInfo>()) continue;
            if (brainstormGrid.transform.GetChild(i).gameObject.GetComponent<BrainstormInfo>().properties.code ==
                newComment.brainstormCode)
            {
                if (actualBrainstormCode == newComment.brainstormCode)
                {
                    actualCommentProperties = newComment;
                    CreateComment(true);
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// The text goes to the comment object with that idComment, leaving actualComment to the
    /// member's own edit or reply. The stored list entry keeps its reactions; only its text changes.
    /// </summary>
    public void CheckUpdateCommentReceived (BrainstormCommentProperties updateComment)
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            if (!brainstormGrid.transform.GetChild(i).GetComponent<BrainstormInfo>()) continue;
            var brainstorm = brainstormGrid.transform.GetChild(i).gameObject;
            if (brainstorm.GetComponent<BrainstormInfo>().properties.code == updateComment.brainstormCode)
            {
                if (actualBrainstormCode == updateComment.brainstormCode)
                {
                    // Every object on screen with this idComment gets the text, in whichever of
                    // its two fields is active.
                    foreach (var commentObject in commentParent.GetComponentsInChildren<BrainstormCommentObject>())
                    {
                        if (commentObject.properties.idComment != updateComment.idComment) continue;
                        (commentObject.classicComment.activeSelf ? commentObject.classicCommentText : commentObject.answerCommentText).text = updateComment.comment;
                    }
                }

                // If the first board with the code has no entry with this idComment, the scan goes
                // on to later boards; the return ends the whole method at the first match.
                for (int j = 0; j < brainstorm.GetComponent<BrainstormInfo>().commentsList.Count; j++)
                {
                    if (brainstorm.GetComponent<BrainstormInfo>().commentsList[j].idComment == updateComment.idComment)
                    {
                       brainstorm.GetComponent<BrainstormInfo>().commentsList[j].comment = updateComment.comment;
                       return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// For the open board, each listed comment with this idComment hands the new ReactionWrapper to
    /// its BrainstormCommentReaction with a direction. The direction is -1 when the stored comment
    /// has more reaction groups than the wrapper, 1 when it has fewer and 0 when they match. For
    /// example, 2 stored groups against 3 incoming give 1; member counts inside groups are not
    /// compared.
    /// </summary>
    public void CheckNewReactionReceived(BrainstormCommentProperties newCommentReaction, ReactionWrapper reactionWrapper)
    {
        for (int i = 0; i < brainstormGrid.transform.childCount; i++)
        {
            if (!brainstormGrid.transform.GetChild(i).GetComponent<BrainstormInfo>()) continue;
            if (brainstormGrid.transform.GetChild(i).gameObject.GetComponent<BrainstormInfo>().properties.code ==
                newCommentReaction.brainstormCode)
            {
                if (actualBrainstormCode == newCommentReaction.brainstormCode)
                {
                    foreach (var comment in actualBrainstorm.GetComponent<BrainstormInfo>().commentsList)
                    {
                        if (comment.idComment == newCommentReaction.idComment)
                        {
                            // The object is picked by the comment's position in commentsList, so
                            // commentParent's children are expected in list order; the stored
                            // reactionListWrapper is not changed here.
                            var brainstormCommentReaction = commentParent.transform.GetChild(actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.IndexOf(comment)).GetComponentInChildren<BrainstormCommentReaction>();
                            if (comment.reactionListWrapper.reactionList.Count > reactionWrapper.reactionList.Count)
                            {
                                brainstormCommentReaction.NewServerReaction(-1, reactionWrapper);
                            }
                            else if( comment.reactionListWrapper.reactionList.Count < reactionWrapper.reactionList.Count)
                            {
                                brainstormCommentReaction.NewServerReaction(1, reactionWrapper);
                            }
                            else
                            {
                                brainstormCommentReaction.NewServerReaction(0, reactionWrapper);
                            }
                        }
                    }
                }
            }
        }
    }

    public void CheckCommentToDelete(string properties)
    {
        var comments = JObject.Parse(properties);
        // "comments" holds the JSON array as a string, hence the second parse.
        var commentsArray = JArray.Parse(comments["comments"]?.ToString()); 
        var j = 0;
        foreach (var comment in commentsArray)
        {
            // The id is read as an int and compared in string form, so it has to be numeric; 7
            // matches a stored "7".
            var commentID = (int)comment["idComment"];
            for (int i = 0; i < brainstormGrid.transform.childCount; i++)
            {
                if (!brainstormGrid.transform.GetChild(i).GetComponent<BrainstormInfo>()) continue;
                var infoScript = brainstormGrid.transform.GetChild(i).gameObject.GetComponent<BrainstormInfo>();
                if (infoScript.properties.code == comments["brainstormCode"]?.ToString())
                {
                    var found = false;
                    for (var k = 0; k < infoScript.commentsList.Count; k++)
                    {
                        if (infoScript.commentsList[k].idComment == commentID.ToString())
                        {
                            // Destroy only takes effect at the end of the frame, so destroyed
                            // children still hold their indexes while list entries shift down. j
                            // offsets for that. Deleting list items 0 then 1 first picks child 0;
                            // the second item is then at list index 0 and is found as child 0+1.
                            // The children are the open board's comments only.
                            if(actualBrainstormCode == comments["brainstormCode"]?.ToString()) actualComment = commentParent.transform.GetChild(k + j).gameObject;
                            infoScript.commentsList.Remove(infoScript.commentsList[k]);
                            found = true;
                            break;
                        }
                    }

                    // If the board is not open, or the comment is not listed, only the list is
                    // updated, and j counts destroyed objects only.
                    if(found && actualBrainstormCode == comments["brainstormCode"]?.ToString())
                    {
                        DeleteComment(true);
                        j++;
                    }
                    // For each id, only the first board with the matching code is handled.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// newGrid indexes ws.lobbyManager.brainstormGrids; later Check… handlers scan the new grid.
    /// </summary>
    public void SwitchBrainstormGrid(int newGrid)
    {
        brainstormGrid = ws.lobbyManager.brainstormGrids[newGrid];
    }

    private void ResetInputField()
    {
        commentsInputField.text = string.Empty;
    }
    
    /// <summary>
    /// Sends ws a delete built from actualCommentProperties, which therefore has to describe the
    /// comment being removed.
    /// </summary>
    private void SendDeleteComment ()
    {
        var txt = new JObject
        {
            ["id"] = actualCommentProperties.idComment,
            ["brainstormCode"] = actualCommentProperties.brainstormCode,
        };
        ws.CreateRequest("delete brainstorm comment", txt.ToString());
    }
}
