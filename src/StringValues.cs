/*
 * Holds a plain string key and value, with no input fields attached.
 */
using TMPro;

public struct StringValues
{
    public string key;
    public string value;
}
