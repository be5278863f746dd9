/*
 * Serializable data for one section: name, id, colour, placement, size, child IDs with positions,
 * and parent ID. A new instance starts with empty child lists and an empty parentId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SectionProperties
{
    public string name;
    public string id;
    public string color;
    
    public Vector3 position;
    public Vector2 size;
    
    public SectionChildrenList childrenInformation = new SectionChildrenList();
    public string parentId = string.Empty;

    public bool isPicked = false;

}
    
[Serializable]
public class SectionChildrenList
{
    public List<string> iDList = new List<string>();
    public List<Vector3> positionList = new List<Vector3>();
        
}
