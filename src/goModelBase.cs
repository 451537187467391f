using UnityEngine;

/// <summary>
/// Model under a track object: sets the sorting layer and material textures of its renderers.
/// </summary>
public class goModelBase : MonoBehaviour
{
    public void SetSortingLayer(string layerName)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.sortingLayerName = layerName;
        }
    }

    public void SetTexture(string propertyName, Texture texture)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            if (r.material != null)
            {
                r.material.SetTexture(propertyName, texture);
            }
        }
    }
}
