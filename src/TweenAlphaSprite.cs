using UnityEngine;
using System;

/// <summary>
/// Fades the SpriteRenderer on this object out (ReverseStart), then calls back with this object.
/// </summary>
[RequireComponent (typeof (SpriteRenderer))]
public class TweenAlphaSprite : MonoBehaviour
{
	/** フェードの時間（秒） */
	[SerializeField]
	float duration = 1f;

	SpriteRenderer sprite;

	float startAlpha;

	float timer;

	/** フェードアウト中 */
	bool isReverse;

	Action<GameObject> onEnd;

	/**
	 * フェードアウトを開始する
	 *
	 * @param onEnd 消えた時の処理（このGameObjectを渡す）
	 */
	public void ReverseStart (Action<GameObject> onEnd)
	{
		sprite = GetComponent<SpriteRenderer> ();
		startAlpha = sprite.color.a;
		timer = 0;
		this.onEnd = onEnd;
		isReverse = true;
	}

	void Update ()
	{
		if (!isReverse) {
			return;
		}

		timer += Time.deltaTime;
		Color color = sprite.color;
		color.a = startAlpha * (1f - Mathf.Clamp01 (timer / duration));
		sprite.color = color;
		if (timer < duration) {
			return;
		}

		isReverse = false;
		if (onEnd != null) {
			onEnd (gameObject);
		}
	}
}
