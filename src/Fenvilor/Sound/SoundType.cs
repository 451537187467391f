/*
 * None is the first member, so an unset SoundType reads None.
 */
namespace Fenvilor.Sound
{
    /// <summary>
    /// 音の種類。SoundManagerは種類ごとにマスターボリュームと再生先を分ける
    /// </summary>
    public enum SoundType
    {
        None,
        BGM,
        SE,
        Jingle,
    }
}
