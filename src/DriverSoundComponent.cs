using UnityEngine;

/// <summary>
/// The running sounds of the train ("DriveSE"): the stop sound once, the slow and fast sounds in a
/// loop until the next gear.
/// </summary>
public class DriverSoundComponent : MonoBehaviour
{
	[SerializeField]
	AudioSource source;

	[SerializeField]
	AudioClip stopClip;

	[SerializeField]
	AudioClip slowClip;

	[SerializeField]
	AudioClip fastClip;

	public void PlayStopSE ()
	{
		Play (stopClip, false);
	}

	public void PlaySlowSE ()
	{
		Play (slowClip, true);
	}

	public void PlayFastSE ()
	{
		Play (fastClip, true);
	}

	void Play (AudioClip clip, bool loop)
	{
		source.clip = clip;
		source.loop = loop;
		source.Play ();
	}
}
