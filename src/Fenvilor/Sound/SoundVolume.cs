/*
 * Holds the three per-type master volume factors, each starting at 1. GetVolume picks the factor
 * matching the data's type and returns 0 for any other type.
 */
using UnityEngine;

namespace Fenvilor.Sound
{
    /// <summary>
    /// 再生に指定するサウンドのボリュームを管理するクラス
    /// </summary>
    public class SoundVolume
    {
        public float BgmVolume = 1f;
        public float SeVolume = 1f;
        public float JingleVolume = 1f;
        
        public float GetVolume(SoundData data)
        {
            switch(data.PlaySoundType)
            {
            case SoundType.BGM:
                return BgmVolume;
            case SoundType.SE:
                return SeVolume;
            case SoundType.Jingle:
                return JingleVolume;
            }
            return 0f;
        }
    }
}
