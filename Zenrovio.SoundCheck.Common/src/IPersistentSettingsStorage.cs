/*
 * String key-value store that is read and written through an indexer.
 */
namespace Zenrovio.SoundCheck.Common
{
    public interface IPersistentSettingsStorage
    {
        string this[string key]
        {
            get; set;
        }
    }
}
