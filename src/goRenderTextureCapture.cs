using System;
using UnityEngine;

/// <summary>
/// On a camera: after the camera's next render, the frame is read into a texture and the result
/// handlers are called.
/// </summary>
public class goRenderTextureCapture : MonoBehaviour
{
    private Texture2D _texture;
    private Action _resultHandler;
    private bool _captured;

    public void AddResultHandler(Action handler)
    {
        _resultHandler += handler;
    }

    public Texture2D GetTexture()
    {
        return _texture;
    }

    private void OnPostRender()
    {
        if (_captured)
        {
            return;
        }
        _captured = true;
        _texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        _texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        _texture.Apply();
        if (_resultHandler != null)
        {
            _resultHandler();
        }
    }
}
