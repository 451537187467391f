/*
 * Serializable SoundData whose parameterless constructor fixes PlaySoundType to SE.
 */
using System;

namespace Fenvilor.Sound
{
    /// <summary>
    /// 効果音の再生情報。インスペクタでClipを指定する
    /// </summary>
    [Serializable]
    public class SE : SoundData
    {
        public SE()
            : base(SoundType.SE)
        {
        }
    }
}
