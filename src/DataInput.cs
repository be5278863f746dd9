/*
 * Pairs two TextMeshPro input fields, one for a key and one for its value; Serializable lets Unity
 * show and save both in the Inspector.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public struct DataInput
{
    public TMP_InputField key;
    public TMP_InputField value;
}
