using UnityEngine;

/// <summary>
/// GameObject 用の拡張メソッド
/// </summary>
public static class GameObjectExtensions {

	/// <summary>
	/// 対象の子以下から指定した名前と一致する GameObject を検索する。
	/// </summary>
	/// <returns>The deep.</returns>
	/// <param name="self">Self.</param>
	/// <param name="name">Name.</param>
	/// <param name="includeInactive">非アクティブなオブジェクトも含めるか</param>
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false, bool parent = false) {
		// Both searches include self. The first Transform whose name matches exactly is returned,
		// or null if none does.
		Transform[] allChildren;
		if(parent) {
			allChildren = self.GetComponentsInParent<Transform>(includeInactive);
		} else {
			allChildren = self.GetComponentsInChildren<Transform>(includeInactive);
		}
		foreach (Transform child in allChildren)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}
}
