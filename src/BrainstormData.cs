/*
 * Unity component that carries one brainstorm's data on a scene object.
 */
using UnityEngine;

public class BrainstormData : MonoBehaviour
{
    public BrainstormProperties room;
}
