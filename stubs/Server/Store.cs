// Stand-in for the back end's data: members, sessions, participants and comments, in memory, seeded from seed.json.
using System.Text.Json.Nodes;

namespace StandInServer;

public class Store
{
    readonly object sync = new();
    readonly JsonObject seed;
    int nextComment, nextMember;

    public Store(string seedPath)
    {
        seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
        nextComment = Brainstorms.SelectMany(b => b["comments"].AsArray()).Select(c => (int)c["idComment"]).DefaultIfEmpty(0).Max() + 1;
        nextMember = Members.Select(m => (int)m["idMember"]).Max() + 1;
    }

    IEnumerable<JsonNode> Members => seed["members"].AsArray();
    IEnumerable<JsonNode> Brainstorms => seed["brainstorms"].AsArray();

    public T Locked<T>(Func<T> read) { lock (sync) return read(); }

    public JsonNode Member(int id) => Members.FirstOrDefault(m => (int)m["idMember"] == id);
    public JsonNode MemberByLogin(string login) => Members.FirstOrDefault(m => (string)m["login"] == login);
    public JsonNode Brainstorm(int id) => Brainstorms.FirstOrDefault(b => (int)b["idBrainstorm"] == id);
    public JsonNode BrainstormByCode(string code) => Brainstorms.FirstOrDefault(b => (string)b["code"] == code);
    string Name(int idMember) { var m = Member(idMember); return m == null ? "" : m["firstname"] + " " + m["lastname"]; }

    /// <summary>A new member id, for a guest or an unknown login.</summary>
    public int NewMemberId() { lock (sync) return nextMember++; }

    /// <summary>The member's role in the session with that code: 0 when not a participant.</summary>
    public int Role(string code, int idMember) => Locked(() =>
    {
        var participant = BrainstormByCode(code)?["participants"].AsArray().FirstOrDefault(p => (int)p["idMember"] == idMember);
        return participant == null ? 0 : (int)participant["idBrainstormRole"];
    });

    public void AddGuest(string code, int idMember, string name) => Locked(() =>
    {
        var brainstorm = BrainstormByCode(code);
        if (brainstorm == null) return 0;
        seed["members"].AsArray().Add(new JsonObject { ["idMember"] = idMember, ["login"] = "", ["firstname"] = name, ["lastname"] = "", ["idEntity"] = "", ["permissions"] = new JsonArray() });
        brainstorm["participants"].AsArray().Add(new JsonObject { ["idMember"] = idMember, ["idBrainstormRole"] = 3, ["idInvitationState"] = 2 });
        return 0;
    });

    public JsonArray Permissions(int idMember) => Locked(() => (JsonArray)(Member(idMember)?["permissions"].DeepClone() ?? new JsonArray()));

    /// <summary>The member's sessions in the lobby's shape, with the member's own role and invitation state.</summary>
    public JsonArray BrainstormList(int idMember) => Locked(() =>
    {
        var list = new JsonArray();
        foreach (var b in Brainstorms)
        {
            var me = b["participants"].AsArray().FirstOrDefault(p => (int)p["idMember"] == idMember);
            if (me == null || (int)me["idInvitationState"] == 3) continue;
            list.Add(new JsonObject
            {
                ["code"] = (string)b["code"], ["name"] = (string)b["name"], ["imageID"] = (string)b["imageID"],
                ["idBrainstorm"] = (int)b["idBrainstorm"], ["brainstormDate"] = (string)b["brainstormDate"],
                ["idBrainstormStatus"] = (int)b["idBrainstormStatus"], ["idBrainstormBackground"] = (int)b["idBrainstormBackground"],
                ["idBrainstormRole"] = (int)me["idBrainstormRole"], ["libBrainstormRole"] = (string)seed["roles"][me["idBrainstormRole"].ToString()],
                ["organisatorName"] = Name((int)b["organiser"]), ["nbrParticipants"] = b["participants"].AsArray().Count.ToString(),
                ["participants"] = Participants(b), ["idInvState"] = (int)me["idInvitationState"]
            });
        }
        return list;
    });

    JsonArray Participants(JsonNode brainstorm) => new(brainstorm["participants"].AsArray().Select(p => (JsonNode)new JsonObject
    {
        ["idMember"] = (int)p["idMember"], ["firstName"] = (string)Member((int)p["idMember"])?["firstname"], ["lastName"] = (string)Member((int)p["idMember"])?["lastname"],
        ["idInvitationState"] = (int)p["idInvitationState"], ["idBrainstormRole"] = (int)p["idBrainstormRole"],
        ["libBrainstormRole"] = (string)seed["roles"][p["idBrainstormRole"].ToString()]
    }).ToArray());

    public JsonArray ParticipantList(int idBrainstorm) => Locked(() => Brainstorm(idBrainstorm) is { } b ? Participants(b) : new JsonArray());

    /// <summary>The entity's members, as the session form lists them.</summary>
    public JsonArray EntityMembers(string idEntity) => Locked(() => new JsonArray(Members.Where(m => (string)m["idEntity"] == idEntity)
        .Select(m => (JsonNode)new JsonObject { ["idMember"] = (int)m["idMember"], ["firstname"] = (string)m["firstname"], ["lastname"] = (string)m["lastname"] }).ToArray()));

    /// <summary>A new session: its creator organises it, the chosen members ({idMb, idBrRl}) are invited.</summary>
    public JsonObject CreateBrainstorm(int idMember, string name, int idBackground, string members) => Locked(() =>
    {
        int id = Brainstorms.Select(b => (int)b["idBrainstorm"]).DefaultIfEmpty(0).Max() + 1;
        var participants = new JsonArray(new JsonObject { ["idMember"] = idMember, ["idBrainstormRole"] = 1, ["idInvitationState"] = 2 });
        seed["brainstorms"].AsArray().Add(new JsonObject
        {
            ["idBrainstorm"] = id, ["code"] = "BR" + id, ["name"] = name, ["imageID"] = "", ["brainstormDate"] = DateTime.Now.ToString("s"),
            ["idBrainstormStatus"] = 0, ["idBrainstormBackground"] = idBackground, ["organiser"] = idMember, ["participants"] = participants, ["comments"] = new JsonArray()
        });
        Invite(participants, members);
        return new JsonObject { ["idBrainstorm"] = id };
    });

    static void Invite(JsonArray participants, string members)
    {
        foreach (var m in JsonNode.Parse(members).AsArray())
            participants.Add(new JsonObject { ["idMember"] = (int)m["idMb"], ["idBrainstormRole"] = (int)m["idBrRl"], ["idInvitationState"] = 1 });
    }

    /// <summary>Name, background, and the participants added, whose role changed, and removed.</summary>
    public JsonObject UpdateBrainstorm(int idBrainstorm, string name, int idBackground, string added, string updated, string removed) => Locked(() =>
    {
        var brainstorm = Brainstorm(idBrainstorm);
        if (brainstorm == null) return null;
        brainstorm["name"] = name;
        brainstorm["idBrainstormBackground"] = idBackground;
        var participants = brainstorm["participants"].AsArray();
        JsonNode Participant(JsonNode m) => participants.FirstOrDefault(p => (int)p["idMember"] == (int)m["idMb"]);
        foreach (var m in JsonNode.Parse(removed).AsArray()) participants.Remove(Participant(m));
        foreach (var m in JsonNode.Parse(updated).AsArray()) if (Participant(m) is { } p) p["idBrainstormRole"] = (int)m["idBrRl"];
        Invite(participants, added);
        return new JsonObject { ["idBrainstorm"] = idBrainstorm };
    });

    public JsonObject DeleteBrainstorm(int idBrainstorm) => Locked(() =>
        seed["brainstorms"].AsArray().Remove(Brainstorm(idBrainstorm)) ? new JsonObject { ["idBrainstorm"] = idBrainstorm } : null);

    public bool SetInvitationState(int idBrainstorm, int idMember, int state) => Locked(() =>
    {
        var participant = Brainstorm(idBrainstorm)?["participants"].AsArray().FirstOrDefault(p => (int)p["idMember"] == idMember);
        if (participant == null) return false;
        participant["idInvitationState"] = state;
        return true;
    });

    /// <summary>A stored comment in the shape of the comment list: names, and reaction rows {id_react, id_mb}.</summary>
    JsonObject CommentOut(JsonNode brainstorm, JsonNode c) => new()
    {
        ["idMember"] = c["idMember"].ToString(), ["idComment"] = c["idComment"].ToString(),
        ["firstname"] = (string)Member((int)c["idMember"])?["firstname"], ["lastname"] = (string)Member((int)c["idMember"])?["lastname"],
        ["brainstormCode"] = (string)brainstorm["code"], ["comment"] = (string)c["comment"], ["dateComment"] = (string)c["dateComment"],
        ["idParentComment"] = (string)c["idParentComment"] ?? "", ["reaction"] = c["reaction"].DeepClone()
    };

    public JsonArray Comments(int idBrainstorm) => Locked(() =>
        Brainstorm(idBrainstorm) is { } b ? new JsonArray(b["comments"].AsArray().Select(c => (JsonNode)CommentOut(b, c)).ToArray()) : new JsonArray());

    public JsonObject CreateComment(int idBrainstorm, int idMember, string text, string idParent) => Locked(() =>
    {
        var b = Brainstorm(idBrainstorm);
        if (b == null) return null;
        var c = new JsonObject
        {
            ["idComment"] = nextComment++, ["idMember"] = idMember, ["comment"] = text,
            ["dateComment"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["idParentComment"] = idParent ?? "", ["reaction"] = new JsonArray()
        };
        b["comments"].AsArray().Add(c);
        return CommentOut(b, c);
    });

    (JsonNode brainstorm, JsonNode comment) FindComment(int idComment) =>
        Brainstorms.SelectMany(b => b["comments"].AsArray().Select(c => (b, c))).FirstOrDefault(x => (int)x.c["idComment"] == idComment);

    public JsonObject UpdateComment(int idComment, int idMember, string text) => Locked(() =>
    {
        var (b, c) = FindComment(idComment);
        if (c == null || (int)c["idMember"] != idMember) return null;
        c["comment"] = text;
        return CommentOut(b, c);
    });

    /// <summary>Removes the comment and its replies; the removed ids, as {idComment}.</summary>
    public JsonArray DeleteComment(int idComment, int idMember) => Locked(() =>
    {
        var (b, c) = FindComment(idComment);
        var removed = new JsonArray();
        if (c == null || (int)c["idMember"] != idMember) return removed;
        var comments = b["comments"].AsArray();
        foreach (var gone in comments.Where(x => (int)x["idComment"] == idComment || (string)x["idParentComment"] == idComment.ToString()).ToList())
        {
            removed.Add(new JsonObject { ["idComment"] = (int)gone["idComment"] });
            comments.Remove(gone);
        }
        return removed;
    });

    /// <summary>Gives or takes back the member's reaction on the comment.</summary>
    public bool ToggleReaction(int idComment, int idMember, int idReact) => Locked(() =>
    {
        var (_, c) = FindComment(idComment);
        if (c == null) return false;
        var rows = c["reaction"].AsArray();
        var mine = rows.FirstOrDefault(r => (int)r["id_react"] == idReact && (int)r["id_mb"] == idMember);
        if (mine != null) rows.Remove(mine);
        else rows.Add(new JsonObject { ["id_react"] = idReact, ["id_mb"] = idMember });
        return true;
    });
}
