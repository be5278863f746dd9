/*
 * Calls a method by name on an object, first checking any RequiresPermission attribute on it
 * against PermissionManager; when permission is missing it calls the named fallback instead, or
 * nothing.
 */
using UnityEngine;
using System;
using System.Reflection;

public static class PermissionInvoker
{
    public static object InvokeIfPermitted(object target, string methodName, object[] methodArgs = null, string entityId = null, string brainstormId = null)
    {
        if (methodArgs == null)
            methodArgs = Array.Empty<object>();

        Type type = target.GetType();
        // GetMethod finds public methods only, by exact name.
        MethodInfo methodInfo = type.GetMethod(methodName);

        if (methodInfo == null)
        {
            Debug.LogError($"Méthode {methodName} introuvable.");
            return null;
        }
        var attr = methodInfo.GetCustomAttribute<RequiresPermissionAttribute>();
        if (attr != null)
        {
            bool hasPermission = PermissionManager.Instance.Has(attr.PermissionKey, attr.Scope, entityId, brainstormId);
            if (!hasPermission)
            {
                Debug.LogWarning($"Permission refusée : {attr.PermissionKey}");
                if (!string.IsNullOrEmpty(attr.FallbackMethod))
                {
                    MethodInfo fallback = type.GetMethod(attr.FallbackMethod);
                    // The fallback gets the same arguments, so its parameters must match the
                    // guarded method's.
                    if (fallback != null)
                        return fallback.Invoke(target, methodArgs);
                    else
                        Debug.LogError($"Méthode fallback {attr.FallbackMethod} introuvable.");
                }
                // Null is returned for a denied call without a usable fallback, just as for a
                // missing method or a void method.
                return null;
            }
        }
        return methodInfo.Invoke(target, methodArgs);
    }
}
