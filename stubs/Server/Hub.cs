// Stand-in for the back end's socket: rooms by session code, notes, notifications and guests, comments, the vote room and the vote viewers.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServer;

public class Client
{
    public WebSocket Socket;
    public int IdMember;
    public string Room;
    public readonly SemaphoreSlim Sending = new(1, 1);
}

public class BoardRoom
{
    public readonly List<JsonObject> Notes = new();
    public readonly Dictionary<int, JsonObject> Viewers = new();
    public readonly Dictionary<string, JsonObject> Sections = new();
    public VoteRoom Vote;
    public int NextNote = 1, NextViewer = 1, NextViewerVote = 1;
}

public class VoteRoom
{
    public JsonObject Config;
    public string State = "waitingRoom";
    public int VotePhase, RemakeVotePhase;
    public DateTime VotingStarted = DateTime.UtcNow;
    public readonly List<JsonObject> Participants = new();
    public List<JsonObject> Votes = new();
    public readonly List<List<JsonObject>> Results = new();
    /// <summary>The ended vote as its viewer keeps it.</summary>
    public JsonObject InViewer;
}

public class Hub
{
    readonly Store store;
    readonly object sync = new();
    readonly List<Client> clients = new();
    readonly Dictionary<string, BoardRoom> rooms = new();
    readonly Dictionary<int, (JsonObject notification, string room)> pending = new();
    int nextNotification = 1;

    public Hub(Store store) { this.store = store; }

    public async Task Serve(WebSocket socket, string login)
    {
        var client = new Client { Socket = socket, IdMember = store.Locked(() => (int?)store.MemberByLogin(login ?? "")?["idMember"]) ?? store.NewMemberId() };
        lock (sync) clients.Add(client);
        await Send(client, "new id", client.IdMember.ToString());
        await Send(client, "ServerReady", "");
        var buffer = new byte[64 * 1024];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                if (result.MessageType == WebSocketMessageType.Close) break;
                var data = JsonNode.Parse(Encoding.UTF8.GetString(message.ToArray()));
                List<(Client, string, string)> outgoing;
                lock (sync) outgoing = Handle(client, (string)data["action"], (string)data["properties"] ?? "");
                foreach (var (to, action, properties) in outgoing) await Send(to, action, properties);
            }
        }
        catch (WebSocketException) { }
        finally
        {
            lock (sync) clients.Remove(client);
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
    }

    static async Task Send(Client to, string action, string properties)
    {
        var text = new JsonObject { ["action"] = action, ["properties"] = properties }.ToJsonString();
        await to.Sending.WaitAsync();
        try { if (to.Socket.State == WebSocketState.Open) await to.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
        catch (WebSocketException) { }
        finally { to.Sending.Release(); }
    }

    IEnumerable<Client> InRoom(string room) => clients.Where(c => c.Room == room);

    /// <summary>What the action changes, and the messages it sends: (to, action, properties).</summary>
    List<(Client, string, string)> Handle(Client from, string action, string properties)
    {
        var output = new List<(Client, string, string)>();
        void ToRoom(string a, string p, bool others = false) { foreach (var c in InRoom(from.Room)) if (!others || c != from) output.Add((c, a, p)); }
        void ToOthers(string a, string p) { foreach (var c in clients) if (c != from) output.Add((c, a, p)); }
        BoardRoom room = from.Room != null && rooms.TryGetValue(from.Room, out var r) ? r : null;
        // The running vote's participants.
        void ToVoters(string a, string p) { foreach (var c in InRoom(from.Room)) if (room.Vote.Participants.Any(v => (string)v["id"] == c.IdMember.ToString())) output.Add((c, a, p)); }

        switch (action)
        {
            case "brainstorm joined":
                from.Room = (string)JsonNode.Parse(properties)["code"];
                if (!rooms.TryGetValue(from.Room, out room)) rooms[from.Room] = room = new BoardRoom();
                // Hidden notes too, which their creator and the organiser keep listed; as "create note", not the echo of a new one.
                foreach (var note in room.Notes) output.Add((from, "create note", note.ToJsonString()));
                foreach (var kept in room.Sections.Values) output.Add((from, "update section", kept.ToJsonString()));
                if (room.Vote != null) output.Add((from, "roomVoteData", Snapshot(room.Vote)));
                foreach (var viewer in room.Viewers.Values) output.Add((from, "voteViewers", viewer.ToJsonString()));
                break;

            case "new note":
                if (room == null) break;
                var newNote = JsonNode.Parse(properties).AsObject();
                newNote["id"] = ((string)newNote["id"] ?? "").Split('#')[0] + "#" + room.NextNote++;
                room.Notes.Add(newNote);
                ToRoom("new note", newNote.ToJsonString());
                break;
            case "update note":
            case "hide note":
            case "create note":
                var change = JsonNode.Parse(properties).AsObject();
                var stored = room?.Notes.FirstOrDefault(n => (string)n["id"] == (string)change["id"]);
                if (stored == null) break;
                foreach (var field in change) stored[field.Key] = field.Value?.DeepClone();
                if (action == "create note") stored["isVisible"] = true;
                ToRoom(action, properties, others: true);
                break;

            case "update section":
                if (room == null) break;
                var sectionChange = JsonNode.Parse(properties).AsObject();
                if (!room.Sections.TryGetValue((string)sectionChange["id"], out var section)) room.Sections[(string)sectionChange["id"]] = section = new JsonObject();
                foreach (var field in sectionChange) section[field.Key] = field.Value?.DeepClone();
                ToRoom(action, properties, others: true);
                break;

            case "get full json":
                output.Add((from, "full json", new JsonArray(room?.Notes.Select(n => (JsonNode)n.DeepClone()).ToArray() ?? Array.Empty<JsonNode>()).ToJsonString()));
                break;

            case "new notification":
                var notification = JsonNode.Parse(properties).AsObject();
                notification["id"] = nextNotification++;
                // A guest is in no room yet: the session comes with the notification's data.
                var target = (int)notification["type"] == 1 ? (string)JsonNode.Parse((string)notification["data"])["code"] : from.Room;
                pending[(int)notification["id"]] = (notification, target);
                foreach (var organiser in InRoom(target).Where(c => store.Role(target, c.IdMember) == 1))
                    output.Add((organiser, "new notification", notification.ToJsonString()));
                break;
            case "notification answer":
                var answer = JsonNode.Parse(properties);
                if (!pending.Remove((int)answer["id"], out var asked)) break;
                if ((int)answer["type"] == 1)
                {
                    var guest = JsonNode.Parse((string)asked.notification["data"]);
                    var guestId = int.Parse(guest["guestID"].ToString());
                    bool accepted = (bool)answer["accept"];
                    if (accepted) store.AddGuest(asked.room, guestId, (string)guest["name"]);
                    foreach (var c in clients.Where(c => c.IdMember == guestId))
                        output.Add((c, "guest status", new JsonObject { ["status"] = accepted ? "accept" : "decline" }.ToJsonString()));
                }
                break;
            case "new guest":
                var request = JsonNode.Parse(properties);
                from.IdMember = store.NewMemberId();
                output.Add((from, "guest id", new JsonObject { ["guestID"] = from.IdMember.ToString(), ["name"] = (string)request["name"] }.ToJsonString()));
                break;
            case "guest leave waiting room":
                foreach (var id in pending.Where(p => (int)p.Value.notification["type"] == 1 && JsonNode.Parse((string)p.Value.notification["data"])["guestID"].ToString() == properties).Select(p => p.Key).ToList())
                    pending.Remove(id);
                break;

            case "new brainstorm comment":
            case "update brainstorm comment":
            case "delete brainstorm comment":
            case "new comment reaction":
            case "delete brainstorm":
                ToOthers(action, properties);
                break;

            case "openVoteRoom":
                if (room == null) break;
                room.Vote = new VoteRoom { Config = JsonNode.Parse(properties).AsObject() };
                room.Vote.Participants.Add(Participant(from));
                ToRoom("roomVoteData", Snapshot(room.Vote));
                break;
            case "addVoteParticipant":
            case "removeVoteParticipant":
                if (room?.Vote == null) break;
                var participant = JsonNode.Parse(properties).AsObject();
                room.Vote.Participants.RemoveAll(p => (string)p["id"] == (string)participant["id"]);
                if (action == "addVoteParticipant") room.Vote.Participants.Add(participant);
                ToRoom(action, new JsonObject { ["participants"] = new JsonArray(room.Vote.Participants.Select(p => (JsonNode)p.DeepClone()).ToArray()) }.ToJsonString());
                // Who joins a running vote gets its state.
                if (action == "addVoteParticipant" && room.Vote.State != "waitingRoom") output.Add((from, "roomVoteData", Snapshot(room.Vote)));
                break;
            case "changeVoteState":
                if (room?.Vote == null) break;
                ChangeVoteState(room, (string)JsonNode.Parse(properties)["stateVote"], ToVoters, ToRoom);
                break;
            case "cancelVote":
                if (room?.Vote == null) break;
                ToRoom("changeVoteState", new JsonObject { ["stateVote"] = "close" }.ToJsonString());
                room.Vote = null;
                break;
            case "newVote":
                if (room?.Vote == null || room.Vote.State != "voting" && room.Vote.State != "remake" && room.Vote.State != "next") break;
                var vote = JsonNode.Parse(properties).AsObject();
                room.Vote.Votes.RemoveAll(v => (string)v["idUser"] == (string)vote["idUser"]);
                room.Vote.Votes.Add(vote);
                ToVoters("voter", new JsonObject { ["nbVoted"] = room.Vote.Votes.Count }.ToJsonString());
                break;
            case "voteComment":
                if (room?.Vote == null) break;
                var comment = JsonNode.Parse(properties);
                var inViewer = room.Vote.InViewer?["results"].AsArray().SelectMany(round => round.AsArray()).Select(v => v.AsObject()) ?? Enumerable.Empty<JsonObject>();
                foreach (var v in room.Vote.Votes.Concat(room.Vote.Results.SelectMany(x => x)).Concat(inViewer))
                    if ((string)v["idUser"] == (string)comment["idUser"] && (int)v["subject"]["id"] == (int)comment["idSubject"] && (int)v["phase"]["remakeVotePhase"] == (int)comment["remakePhase"])
                        v["comment"] = (string)comment["comment"];
                ToRoom("voteComment", properties);
                break;
            case "askVoteComment":
                if (room?.Vote == null) break;
                var askedId = (string)JsonNode.Parse(properties)["idUser"];
                foreach (var c in InRoom(from.Room).Where(c => c.IdMember.ToString() == askedId && room.Vote.Participants.Any(p => (string)p["id"] == askedId)))
                    output.Add((c, "askVoteComment", properties));
                break;

            case "moveVoteViewer":
                var move = JsonNode.Parse(properties);
                if (room == null || !room.Viewers.TryGetValue((int)move["id"], out var moved)) break;
                moved["position"] = move["position"].DeepClone();
                ToRoom(action, properties, others: true);
                break;
            case "removeVoteViewer":
                if (room != null && room.Viewers.Remove((int)JsonNode.Parse(properties)["id"])) ToRoom(action, properties);
                break;
        }
        return output;
    }

    JsonObject Participant(Client client) => new()
    {
        ["id"] = client.IdMember.ToString(),
        ["name"] = store.Locked(() => store.Member(client.IdMember) is { } m ? m["firstname"] + " " + m["lastname"] : "Guest")
    };

    /// <summary>The new state goes to the vote's participants (with the round's votes for "result", every round for "end"); "close" to the whole board.</summary>
    void ChangeVoteState(BoardRoom room, string state, Action<string, string> toVoters, Action<string, string, bool> toRoom)
    {
        var vote = room.Vote;
        switch (state)
        {
            case "voting":
                vote.VotingStarted = DateTime.UtcNow;
                break;
            case "result":
                if (vote.State == "result") return;
                vote.Results.Add(vote.Votes);
                break;
            case "remake":
                vote.RemakeVotePhase++;
                vote.Votes = new List<JsonObject>();
                vote.VotingStarted = DateTime.UtcNow;
                break;
            case "next":
                vote.VotePhase++;
                vote.RemakeVotePhase = 0;
                vote.Votes = new List<JsonObject>();
                vote.VotingStarted = DateTime.UtcNow;
                break;
            case "end":
                if (vote.State != "result") vote.Results.Add(vote.Votes);
                break;
            case "close":
                break;
            default:
                return;
        }
        vote.State = state;
        var change = new JsonObject { ["stateVote"] = state };
        if (state == "result") change["votes"] = new JsonArray(vote.Votes.Select(v => (JsonNode)v.DeepClone()).ToArray());
        if (state == "end") change["results"] = Rounds(vote);
        if (state == "close") toRoom("changeVoteState", change.ToJsonString(), false);
        else toVoters("changeVoteState", change.ToJsonString());
        if (state == "end") toRoom("newVoteViewer", KeepInViewer(room, toRoom), false);
        if (state == "close") room.Vote = null;
    }

    /// <summary>The ended vote joins its viewer, or a new one; a changed title goes out as "voteViewerTitle".</summary>
    string KeepInViewer(BoardRoom room, Action<string, string, bool> toRoom)
    {
        var vote = room.Vote;
        int id = (int?)vote.Config["idVoteViewer"] ?? -1;
        var title = (string)vote.Config["title"] ?? "";
        if (!room.Viewers.TryGetValue(id, out var viewer))
        {
            id = room.NextViewer++;
            viewer = room.Viewers[id] = new JsonObject
            {
                ["id"] = id, ["subjects"] = vote.Config["subjects"]?.DeepClone() ?? new JsonArray(),
                ["position"] = new JsonObject { ["x"] = 0, ["y"] = 0 }, ["title"] = title, ["votes"] = new JsonArray()
            };
        }
        else if (title != "" && title != (string)viewer["title"])
        {
            viewer["title"] = title;
            toRoom("voteViewerTitle", new JsonObject { ["id"] = id, ["title"] = title }.ToJsonString(), false);
        }
        var results = Rounds(vote);
        var participants = new JsonArray(vote.Participants.Select(p => (JsonNode)p.DeepClone()).ToArray());
        int idVote = room.NextViewerVote++;
        vote.InViewer = new JsonObject { ["id"] = idVote, ["modelTypeSelected"] = (int)vote.Config["modelType"], ["participants"] = participants.DeepClone(), ["results"] = results.DeepClone() };
        viewer["votes"].AsArray().Add(vote.InViewer);
        return new JsonObject
        {
            ["idVoteViewerManager"] = id, ["position"] = viewer["position"].DeepClone(), ["subjects"] = viewer["subjects"].DeepClone(),
            ["title"] = (string)viewer["title"], ["idVoteViewer"] = idVote, ["modelTypeSelected"] = (int)vote.Config["modelType"],
            ["results"] = results, ["participants"] = participants
        }.ToJsonString();
    }

    static JsonArray Rounds(VoteRoom vote) => new(vote.Results.Select(round => (JsonNode)new JsonArray(round.Select(v => (JsonNode)v.DeepClone()).ToArray())).ToArray());

    /// <summary>The room in the shape of RoomVoteData.</summary>
    static string Snapshot(VoteRoom vote) => new JsonObject
    {
        ["phase"] = new JsonObject { ["votePhase"] = vote.VotePhase, ["remakeVotePhase"] = vote.RemakeVotePhase },
        ["voteType"] = vote.Config["voteType"]?.DeepClone(), ["modelType"] = vote.Config["modelType"]?.DeepClone(),
        ["participants"] = new JsonArray(vote.Participants.Select(p => (JsonNode)p.DeepClone()).ToArray()),
        ["subjects"] = vote.Config["subjects"]?.DeepClone(), ["stateVote"] = vote.State,
        ["timerMax"] = vote.Config["timerMax"]?.DeepClone(), ["timerAct"] = vote.State == "voting" || vote.State == "remake" || vote.State == "next" ? (int)(DateTime.UtcNow - vote.VotingStarted).TotalSeconds : 0,
        ["idVoteViewer"] = vote.Config["idVoteViewer"]?.DeepClone(), ["title"] = vote.Config["title"]?.DeepClone(),
        ["votes"] = new JsonArray(vote.Votes.Select(v => (JsonNode)v.DeepClone()).ToArray()),
        ["results"] = Rounds(vote)
    }.ToJsonString();
}
