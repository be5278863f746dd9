/*
 * Floating action menu for a single brainstorm comment, sharing its state through
 * BrainstormCommentsManager. CheckCommentAccessibility records the chosen comment on the manager
 * and shows edit/delete for the member's own comments or answer for other members' comments. The
 * edit and answer actions set manager flags that block the menu and reselection until they are
 * cleared elsewhere. Reactions go to the server, and the reply adds the reaction to the chosen
 * comment's display.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class SetCommentMenu : MonoBehaviour
{
    public BrainstormCommentReaction commentReaction;
    public BrainstormCommentsManager commentManager;

    [Header("Comment Menu")]
    public GameObject modifyBtn;
    public GameObject answerBtn;

    [Header("More Option Panel")]
    public GameObject modifyOption;
    public GameObject answerOption;
    public GameObject copyOption;
    public GameObject deleteOption;

    SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    void Start()
    {
        // The manager is looked up at runtime, so any value assigned in the inspector is replaced.
        commentManager = FindFirstObjectByType<BrainstormCommentsManager>();

        gameObject.SetActive(false);

        var trigger = copyOption.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        trigger.triggers.Add(entry);
        entry.callback.AddListener((data) => { });
    }

    public void ShowCommentMenu(Transform parent)
    {
        // While an edit or answer is in progress the menu does not open.
        if (commentManager.modifyAComment || commentManager.answerToComment) return;

        gameObject.transform.position = parent.position;
        gameObject.SetActive(true);
    }

    public void CommentMenuReactionInteraction(GameObject obj)
    {

        argument.Clear();
        // Reaction ids are the sprite's index plus one: the sprite at index 2 is sent as 3. A
        // sprite missing from the list gives 0.
        int idReact = commentManager.commentReactionSprites.IndexOf(obj.GetComponent<Image>().sprite) + 1;
        argument.Add("idReact", idReact.ToString());
        argument.Add("idComment", commentManager.actualCommentProperties.idComment);

        ApiManager.Instance.SendRequest(
                                    "/v1/entity/brainstorms/comments/reaction/update.php", // url
                                    ReactionUpdatedOnBDD,
                                    argument
                                  );
    }

    void ReactionUpdatedOnBDD(string reactionProperties)
    {
        JObject properties = JObject.Parse(reactionProperties);
        // "data" is parsed a second time as its own JSON object, read from the string form of that
        // field.
        JObject jsonData = JObject.Parse(properties["data"].ToString());

        // Converts the 1-based server id back to a list index, e.g. 3 becomes sprite index 2.
        int idReact = (int)jsonData["idReact"] - 1;
        var members = new System.Collections.Generic.List<string>();
        commentReaction = commentManager.actualComment.GetComponent<BrainstormCommentObject>().commentReaction;

        // The reaction is credited only to the local member id.
        members.Add(commentManager.gameManager.idMember);
        commentReaction.NewReaction(commentManager.commentReactionSprites[idReact], members, false);
    }

    public void CommentMenuModificationInteraction()
    {
        // Loads the comment's current text into the shared input field so it can be edited in
        // place.
        commentManager.commentsInputField.text = commentManager.actualComment.GetComponent<BrainstormCommentObject>().properties.comment;
        commentManager.commentsInputField.ActivateInputField();
        
        commentManager.modifyAComment = true;

        gameObject.SetActive(false);
    }

    public void CommentMenuAnswerInteraction()
    {
        // The quote keeps the first two words: "Hello big world" becomes  "Hello big ...". For a
        // one-word comment ElementAtOrDefault yields null, which concatenates as empty text.
        string[] tempSplitString = commentManager.actualCommentProperties.comment.Split(" ");

        string message = " \"" + tempSplitString[0] + " " + tempSplitString.ElementAtOrDefault(1) + " ...\"";

        // The name prefix comes from answerName when the target is itself an answer, otherwise
        // from classicName.
        if (commentManager.actualCommentProperties.answerComment)
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().answerName.text + message;
        }
        else
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().classicName.text + message;
        }

        commentManager.commentsInputField.ActivateInputField();
        commentManager.answerToComment = true;

        // The id of the comment being answered stays on the manager.
        commentManager.baseCommentId = commentManager.actualCommentProperties.idComment;
    }

    public void CheckCommentAccessibility(BrainstormCommentObject actualComment)
    {
        if (commentManager.modifyAComment || commentManager.answerToComment) return;

        // Stores the selection on the manager; the reaction, edit and answer actions all read it
        // from there.
        commentManager.actualComment = actualComment.gameObject;
        commentManager.actualCommentProperties = actualComment.properties;
        // Ownership is decided only by matching member ids: own comments get modify and delete,
        // others get answer.
        if (commentManager.gameManager.idMember == actualComment.properties.idMember)
        {
            modifyBtn.SetActive(true);
            answerBtn.SetActive(false);
            modifyOption.SetActive(true);
            answerOption.SetActive(false);
            deleteOption.SetActive(true);
        }
        else
        {
            modifyBtn.SetActive(false);
            answerBtn.SetActive(true);
            modifyOption.SetActive(false);
            answerOption.SetActive(true);
            deleteOption.SetActive(false);
        }
    }
}
