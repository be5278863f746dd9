/// <summary>
/// Two permission scopes, Entity and Brainstorm, with implicit values 0 and 1.
/// </summary>
public enum PermissionScope
{
    Entity,
    Brainstorm
}
