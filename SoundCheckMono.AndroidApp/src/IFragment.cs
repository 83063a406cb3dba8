/*
 * Exposes a fragment's action bar title as a string.
 */
namespace SoundCheckMono.AndroidApp
{
    public interface IFragment
    {
        string GetActionbarTitle();
    }
}
