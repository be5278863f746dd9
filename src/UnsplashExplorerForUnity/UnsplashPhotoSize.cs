/*
 * Photo size choices with explicit values from Raw at 0 to Thumb at 4.
 */
namespace UnsplashExplorerForUnity
{
    public enum UnsplashPhotoSize
    {
        Raw = 0,
        Full = 1,
        Regular = 2,
        Small = 3,
        Thumb = 4
    }
}
