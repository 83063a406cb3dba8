/*
 * Enumerates three age bands: Under45, Between45And65 and Over65.
 */
namespace Zenrovio.SoundCheck.Common
{
    public enum AgeGroup
    {
        Under45,
        Between45And65,
        Over65
    }
}
