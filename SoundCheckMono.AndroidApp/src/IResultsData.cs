/*
 * Contract for a source that loads a list of hearing screener results.
 */
using System.Collections.Generic;
using HearingTestLogic_MonoTouch;

namespace SoundCheckMono.AndroidApp
{
    public interface IResultsData
    {
        List<HearingScreenerResults> LoadData();
    }
}
