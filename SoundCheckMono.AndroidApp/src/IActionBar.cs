/*
 * Lets callers set the action bar title through SetActionbarTitle.
 */
namespace SoundCheckMono.AndroidApp
{
    public interface IActionBar
    {
        void SetActionbarTitle(string title);
    }
}
