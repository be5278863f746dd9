// Stand-in for the brainstorm back end: the HTTP API paths the client posts to and its WebSocket, in memory, on 127.0.0.1 with the port from a setting.
using System.Text.Json.Nodes;
using StandInServer;

var settings = new ConfigurationBuilder().AddEnvironmentVariables("BRAINSTORM_").AddCommandLine(args).Build();
var port = settings["port"] ?? "5080";
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();
var store = new Store(settings["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
var hub = new Hub(store);
app.UseWebSockets();

app.Map("/ws", async (HttpContext context) =>
{
    if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
    await hub.Serve(await context.WebSockets.AcceptWebSocketAsync(), context.Request.Query["login"]);
});

// Every API call is a form post; the client adds the signed-in member as idMember.
void Post(string path, Func<IFormCollection, int, JsonNode> answer) => app.MapPost(path, async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    int.TryParse(form["idMember"], out int idMember);
    var result = answer(form, idMember);
    return result == null ? Results.NotFound() : Results.Text(result.ToJsonString(), "application/json");
});
int Int(IFormCollection form, string key) => int.TryParse(form[key], out int value) ? value : 0;

Post("/v1/versioning/plateformVersion.php", (form, _) => new JsonObject
{
    ["plateform"] = (string)form["plateform"], ["min_version"] = settings["min_version"] ?? "1.0.0", ["current_version"] = settings["current_version"] ?? "1.0.0"
});
Post("/v1/entity/permissions/list.php", (form, member) => store.Permissions(member));
Post("/v1/entity/brainstorms/list.php", (form, member) => store.BrainstormList(member));
Post("/v1/entity/members/list.php", (form, _) => store.EntityMembers(form["idEntity"]));
Post("/v1/entity/brainstorms/create.php", (form, member) => store.CreateBrainstorm(member, form["name"], Int(form, "idBrainstormBackground"), form["members"]));
Post("/v1/entity/brainstorms/update.php", (form, _) =>
    store.UpdateBrainstorm(Int(form, "idBrainstorm"), form["name"], Int(form, "idBrainstormBackground"), form["addedMembers"], form["updatedMembers"], form["removedMembers"]));
Post("/v1/entity/brainstorms/delete.php", (form, _) => store.DeleteBrainstorm(Int(form, "idBrainstorm")));
Post("/v1/entity/brainstorms/participants/list.php", (form, _) => store.ParticipantList(Int(form, "idBrainstorm")));
Post("/v1/entity/brainstorms/participants/updateInvState.php", (form, member) =>
    store.SetInvitationState(Int(form, "idBrainstorm"), member, Int(form, "idInvState")) ? new JsonObject { ["idBrainstorm"] = Int(form, "idBrainstorm"), ["idInvState"] = Int(form, "idInvState") } : null);
Post("/v1/entity/brainstorms/comments/list.php", (form, _) => store.Comments(Int(form, "idBrainstorm")));
Post("/v1/entity/brainstorms/comments/create.php", (form, member) =>
    store.CreateComment(Int(form, "idBrainstorm"), member, form["comment"], form.ContainsKey("idParentComment") ? (string)form["idParentComment"] : ""));
Post("/v1/entity/brainstorms/comments/update.php", (form, member) => store.UpdateComment(Int(form, "idComment"), member, form["comment"]));
Post("/v1/entity/brainstorms/comments/delete.php", (form, member) => store.DeleteComment(Int(form, "idComment"), member));
Post("/v1/entity/brainstorms/comments/reaction/update.php", (form, member) =>
    store.ToggleReaction(Int(form, "idComment"), member, Int(form, "idReact"))
        ? new JsonObject { ["data"] = new JsonObject { ["idReact"] = Int(form, "idReact"), ["idComment"] = Int(form, "idComment") }.ToJsonString() } : null);

// A photo by id: the same blank placeholder for every id.
app.MapGet("/photos/{id}", (string id) => Results.File(Path.Combine(AppContext.BaseDirectory, "blank.png"), "image/png"));

app.Run();
