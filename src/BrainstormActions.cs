/*
 * Stores one on/off flag per brainstorm action kind (modifying, deleting, moving, voting,
 * selecting, section interaction, section creation) in a Unity asset created from the editor's
 * asset menu.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.UI;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "BrainstormActions", menuName = "ScriptableObjects/BrainstormActions", order = 1)]
public class BrainstormActions : ScriptableObject
{
    public bool modification;
    public bool delete;
    public bool move;
    public bool vote;
    public bool selections;
    public bool sectionInteraction;
    public bool createSection;
}
