/*
 * Photo orientation choices with explicit values, Any being the zero default.
 */
namespace UnsplashExplorerForUnity
{
    public enum UnsplashPhotoOrientation
    {
        Any = 0,
        Landscape = 1,
        Portrait = 2,
        Squarish = 3
    }
}
