using System;
using System.Collections;
using Framework;
using UnityEngine;

/// <summary>
/// Fades the screen through goFadeManager and calls back once the fade has ended. The wait runs as a
/// coroutine on goFadeManager, which outlives scene loads.
/// </summary>
public class FadeObserver
{
    private static FadeObserver instance;

    public static FadeObserver Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FadeObserver();
            }
            return instance;
        }
    }

    public void FadeIn(Action onEnd, float sec)
    {
        goFadeManager.Instance.FadeIn(sec);
        goFadeManager.Instance.StartCoroutine(WaitFade(onEnd));
    }

    public void FadeOut(Action onEnd, float sec)
    {
        goFadeManager.Instance.FadeOut(sec);
        goFadeManager.Instance.StartCoroutine(WaitFade(onEnd));
    }

    private IEnumerator WaitFade(Action onEnd)
    {
        while (goFadeManager.Instance.IsFading())
        {
            yield return null;
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
