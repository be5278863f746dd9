/*
 * Declares a component holding one private UnsplashExplorer reference and no behaviour.
 */
using UnityEngine;

public class UnsplashManager : MonoBehaviour
{
   private UnsplashExplorer unsplashExplorer;
}
