/*
 * Builds and maintains the vote-result boards (VoteViewerManager instances) from server messages,
 * keyed by id in managerList. GetVoteViewers loads a board with all its stored votes from a
 * loosely typed dictionary, while NewVoteViewer adds a single vote from a typed message. Both
 * create the board from the prefab the first time its id is seen. ProcessVotes re-parses the
 * results with the vote subclass that matches the model type and stores each round as a
 * List<Vote>. Move, rename and remove messages look the board up by id and do nothing when it is
 * absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class VoteViewerCollector : MonoBehaviour
{
    public VoteManager voteManager;

    [Header("Manager")] 
    public List<VoteViewerManager> managerList = new List<VoteViewerManager>();

    /// <summary>
    /// Assigned in Start; both board-creation paths read userRole.vote from it.
    /// </summary>
    private GameManager gameManager;

    [Header("VoteViewer")]
    public Transform parentVoteViewer;
    
    [Header("Prefabs")]
    public GameObject prefabVoteViewerManager;
    
    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    public WS_ViewBrainstorm wsClient;

    public void GetVoteViewers(string jsonData)
    {
        var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        VoteViewerManager voteViewerManager = null;
        // Values come back as object; Convert.ToInt32 turns the boxed Int64 that Newtonsoft
        // produces for JSON integers into the int id.
        if (CheckVoteViewerExist(Convert.ToInt32(jsonObject["id"])))
        {
            voteViewerManager = managerList.Find(x => x.id == Convert.ToInt32(jsonObject["id"]));
        }
        else
        {
            voteViewerManager = Instantiate(prefabVoteViewerManager, parentVoteViewer).GetComponent<VoteViewerManager>();

            // JsonUtility cannot read a top-level array, so the raw subjects array is wrapped as
            // {"subjects": ...} before parsing.
            List<Subject> subjects = JsonUtility
                .FromJson<SubjectWrapper>("{\"subjects\":" + jsonObject["subjects"].ToString() + "}")
                .subjects;
            // position must be a JSON object with x and y fields, which JsonUtility maps onto
            // Vector2.
            Vector2 position = JsonUtility.FromJson<Vector2>(jsonObject["position"].ToString());
            string title = jsonObject["title"].ToString();
            voteViewerManager
                .InitializeManager(Convert.ToInt32(jsonObject["id"]), subjects, position, title);

            // When the prefab holds a VoteViewerNewVote under iconParent, it is linked to this
            // collector's VoteManager and to its own board.
            var voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            if (voteViewerNewVote != null)
            {
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            voteViewerManager.SetVoteViewerCollector(this);
            // The delete button is interactive only for users with userRole.vote.
            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);

            managerList.Add(voteViewerManager);
        }

        // Each entry is one stored vote. modelTypeSelected arrives as an integer and is cast to
        // the enum; a value matching no case skips ProcessVotes and leaves that vote's results
        // empty.
        var a_voteViewerDatas = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonObject["votes"].ToString());
        foreach (var a_voteViewerData in a_voteViewerDatas)
        {
            VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();
            VoteModelType modelType = (VoteModelType)Convert.ToInt32(a_voteViewerData["modelTypeSelected"]);
            ParticipantWrapper participantsData = JsonUtility.FromJson<ParticipantWrapper>("{\"participants\":" + a_voteViewerData["participants"].ToString() + "}");

            voteViewerData.id = Convert.ToInt32(a_voteViewerData["id"]);
            voteViewerData.participants = participantsData.participants;
            voteViewerData.modelTypeSelected = modelType;

            voteViewerManager.AddIcon(Convert.ToInt32(a_voteViewerData["id"]),modelType);
            
            // ProcessVotes reads a results field, so the raw results array is wrapped to match
            // VoteViewerDataEmit's shape.
            string jsonDataResult = "{\"results\":" + a_voteViewerData["results"].ToString() + "}";
            
            switch (modelType)
            {
                case VoteModelType.KANO:
                    ProcessVotes<PositionVote>(voteViewerData, jsonDataResult);
                    break;
                case VoteModelType.SWOT:
                    ProcessVotes<MultipleVote>(voteViewerData, jsonDataResult);
                    break;
                case VoteModelType.YN:
                    ProcessVotes<BoolVote>(voteViewerData, jsonDataResult);
                    break;
            }

            voteViewerManager.voteViewerDatas.Add(voteViewerData);
        }

        // The collider is resized in WaitForUpdateSize, after the current frame has ended.
        StartCoroutine(WaitForUpdateSize(voteViewerManager));
    }

    public void NewVoteViewer(string jsonData)
    {
        // The base Vote type is used here only to read the routing fields. ProcessVotes parses the
        // same text again with the right subclass, so each subclass's voteData is kept.
        var a_voteViewerData = JsonConvert.DeserializeObject<VoteViewerDataEmit<Vote>>(jsonData);
        VoteViewerManager voteViewerManager = null;
        if (CheckVoteViewerExist(a_voteViewerData.idVoteViewerManager))
        {
            voteViewerManager = managerList.Find(x => x.id == a_voteViewerData.idVoteViewerManager);
        }
        else
        {
            voteViewerManager = Instantiate(prefabVoteViewerManager, parentVoteViewer).GetComponent<VoteViewerManager>();

            List<Subject> subjects = a_voteViewerData.subjects;
            Vector2 position = a_voteViewerData.position;
            string title = a_voteViewerData.title;
            voteViewerManager
                .InitializeManager(a_voteViewerData.idVoteViewerManager, subjects, position, title);

            var voteViewerNewVote = voteViewerManager.iconParent.GetComponentInChildren<VoteViewerNewVote>();
            if (voteViewerNewVote != null)
            {
                voteViewerNewVote.SetVoteManager(voteManager);
                voteViewerNewVote.SetVoteViewerManager(voteViewerManager);
            }

            voteViewerManager.SetVoteViewerCollector(this);
            voteViewerManager.SetInteractBtnDel(gameManager.userRole.vote);

            managerList.Add(voteViewerManager);
        }
            
        // The icon is added whether the board is new or already existed, so each message adds one
        // icon.
        voteViewerManager.AddIcon(a_voteViewerData.idVoteViewer, a_voteViewerData.modelTypeSelected);
        
        VoteViewerData<Vote> voteViewerData = new VoteViewerData<Vote>();

        voteViewerData.id = a_voteViewerData.idVoteViewer;
        voteViewerData.participants = a_voteViewerData.participants;
        voteViewerData.modelTypeSelected = a_voteViewerData.modelTypeSelected;
        
        switch (a_voteViewerData.modelTypeSelected)
        {
            case VoteModelType.KANO:
                // The whole message is passed, since it already has the results field that
                // ProcessVotes reads.
                ProcessVotes<PositionVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.SWOT:
                ProcessVotes<MultipleVote>(voteViewerData, jsonData);
                break;
            case VoteModelType.YN:
                ProcessVotes<BoolVote>(voteViewerData, jsonData);
                break;
        }
        // A participant's ended vote keeps its rounds here, so comments given at the end reach the viewer too.
        if (voteManager.voteTime == VoteTime.END) voteViewerData.results = voteManager.voteManagerData.results;
        
        voteViewerManager.voteViewerDatas.Add(voteViewerData);
        StartCoroutine(WaitForUpdateSize(voteViewerManager));
    }
    
    private void ProcessVotes<T>(VoteViewerData<Vote> voteViewerData, string jsonData) where T : Vote
    {
        // Deserializing as VoteViewerDataEmit<T> fills voteData with the subclass's type.
        // Cast<Vote> then upcasts each round into a new List<Vote>, which is appended to
        // voteViewerData.results.
        var voteViewerDataEmit = JsonConvert.DeserializeObject<VoteViewerDataEmit<T>>(jsonData);

        foreach (var voteList in voteViewerDataEmit.results)
        {
            var votes = voteList.Cast<Vote>().ToList();
            voteViewerData.results.Add(votes);
        }
    }


    private bool CheckVoteViewerExist(int id)
    {
        return managerList.Exists(x => x.id == id);
    }

    /// <summary>
    /// Sets both the on-screen anchoredPosition and the stored position of a known board; an
    /// unknown id is ignored.
    /// </summary>
    public void MoveVoteViewer(string jsonData)
    {
        var data = JsonConvert.DeserializeObject<VoteViewerMovement.VoteViewerMovementData>(jsonData);
        var voteViewerManager = managerList.Find(x => x.id == data.id);
        if (voteViewerManager != null)
        {
            voteViewerManager.voteViewerMovement.parentRectTransform.anchoredPosition = data.position;
            voteViewerManager.position = data.position;
            voteViewerManager.isMoving = data.isMoving;
        }
    }

    /// <summary>
    /// Only sends the request for a known board. Local removal happens in RemoveVoteViewer, not
    /// here.
    /// </summary>
    public void RequestRemoveVoteViewer(int id)
    {
        if (managerList.Find(x => x.id == id) != null)
        {
            var wrapper = new IDWrapper { id = id };
            wsClient.CreateRequest("removeVoteViewer", JsonUtility.ToJson(wrapper));
        }
    }
    
    public void RemoveVoteViewer(string data)
    {
        var voteViewerId = JsonUtility.FromJson<IDWrapper>(data).id;
        var voteViewerManager = managerList.Find(x => x.id == voteViewerId);
        if (voteViewerManager != null)
        {
            // Removed from managerList before Destroy, so later lookups by id no longer find it.
            managerList.Remove(voteViewerManager);
            Destroy(voteViewerManager.gameObject);
        }
    }


    /// <summary>
    /// Lets JsonUtility read and write a bare {"id": n} body.
    /// </summary>
    [Serializable]
    public struct IDWrapper
    {
        public int id;
    }
    
    /// <summary>
    /// Waits for the end of the frame, then sizes the BoxCollider2D from the RectTransform's
    /// sizeDelta. sizeDelta equals the rendered size only when the anchors are not stretched.
    /// </summary>
    private IEnumerator WaitForUpdateSize(VoteViewerManager voteViewerManager)
    {
        yield return new WaitForEndOfFrame();

        voteViewerManager.voteViewerMovement.GetComponent<BoxCollider2D>().size = new Vector2(
            voteViewerManager.voteViewerMovement.gameObject.GetComponent<RectTransform>().sizeDelta.x,
            voteViewerManager.voteViewerMovement.gameObject.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void SetNewTitle(string data)
    {
        var wrapper = JObject.Parse(data);
        // A JSON null id becomes a null int?, which matches no board, so the title stays
        // unchanged.
        var viewerManager = managerList.Find(x => x.id == wrapper["id"].ToObject<int?>());
        if (viewerManager != null) viewerManager.SetTitle(wrapper["title"].ToString());
    }
}
