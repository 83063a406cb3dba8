/*
 * Declares one View method that takes an asset name.
 */
namespace SoundCheckMono.AndroidApp
{
    public interface IViewPdf
    {
        void View (string assetName);
    }
}
