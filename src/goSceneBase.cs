/*
 * Empty generic base linking a scene class to Framework.goSingletonBehaviour, with itself as T.
 */
using UnityEngine;

public class goSceneBase<T> : Framework.goSingletonBehaviour<T>
	where T : goSceneBase<T>
{

}
