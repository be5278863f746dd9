/*
 * Marks a method with the permission key and scope that PermissionInvoker checks before calling
 * it, plus an optional fallback method name on the same type.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class RequiresPermissionAttribute : Attribute
{
    public string PermissionKey { get; }
    public PermissionScope Scope { get; }
    public string FallbackMethod { get; }

    public RequiresPermissionAttribute(string permissionKey, PermissionScope scope, string fallbackMethod = null)
    {
        PermissionKey = permissionKey;
        Scope = scope;
        FallbackMethod = fallbackMethod;
    }
}
