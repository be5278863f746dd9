/*
 * Serializable record of a named feature that carries a bool and an int_value stored as a string.
 */
using System;

[Serializable]
public struct SubFeature
{
    public string lib_feat;
    public bool bool_value;
    public string int_value;
}
