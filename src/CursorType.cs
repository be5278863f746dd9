/*
 * Lists the cursor appearances a caller can pick, from Default through Text.
 */
using UnityEngine;
public enum CursorType
{
    Default,
    Pointer,
    Grab,
    Grabbed,
    Move,
    Text
}
