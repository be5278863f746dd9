/*
 * Holds per-entity and per-brainstorm permission flags, each id mapped to a key-to-bool table, and
 * answers permission checks for a given scope. Instance is set in Awake, so the last instance to
 * wake is the one used.
 */
using System.Collections.Generic;
using UnityEngine;

public class PermissionManager : MonoBehaviour
{
    public static PermissionManager Instance;
    void Awake()
    {
        Instance = this;
    }
    private Dictionary<string, Dictionary<string, bool>> entityPermissions = new();
    private Dictionary<string, Dictionary<string, bool>> brainstormPermissions = new();

    public void ClearEntityPermissions()
    {
        entityPermissions.Clear();
    }
    public void SetEntityPermissions(string entityId, Dictionary<string, bool> permissions)
    {
        // Replaces the whole table for that id; the given dictionary itself is stored, not copied,
        // so the caller's later changes show through.
        entityPermissions[entityId] = permissions;
    }

    public bool HasEntityPermission(string entityId, string key)
    {
        // True only when the id and key both exist and the flag is true; a missing id or key
        // counts as denied.
        return entityPermissions.TryGetValue(entityId, out var list) &&
               list.TryGetValue(key, out bool v) && v;
    }

    public void ClearBrainstormPermissions()
    {
        brainstormPermissions.Clear();
    }
    public void SetBrainstormPermissions(string brainstormId, Dictionary<string, bool> permissions)
    {
        brainstormPermissions[brainstormId] = permissions;
    }

    public bool HasBrainstormPermission(string brainstormId, string key)
    {
        return brainstormPermissions.TryGetValue(brainstormId, out var list) &&
               list.TryGetValue(key, out bool v) && v;
    }

    public bool Has(string permissionKey, PermissionScope scope, string entityId, string brainstormId = null)
    {
        switch (scope)
        {
            // Entity scope ignores brainstormId and Brainstorm scope ignores entityId; any other
            // scope is denied.
            case PermissionScope.Entity:
                return HasEntityPermission(entityId, permissionKey);

            case PermissionScope.Brainstorm:
                return HasBrainstormPermission(brainstormId, permissionKey);
            default:
                return false;
        }
    }
}
