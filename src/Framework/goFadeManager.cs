/*
 * Awake builds a high-sorted canvas with one screen-sized image, and every fade only moves that
 * image's alpha. FadeIn, FadeOut and FadeWhiteOut all go through StartFade, which records start,
 * target and duration; Update then interpolates each frame until the duration has passed, and
 * IsFading reports whether that is still going on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// Full-screen colour over every scene. Its alpha moves to 0 (FadeIn) or to 1 (FadeOut in black,
    /// FadeWhiteOut in white) over the seconds given; 0 seconds is immediate. Outlives scene loads.
    /// </summary>
    public class goFadeManager : goSingletonBehaviour<goFadeManager>
    {
        private Image _image;
        private float _from;
        private float _to;
        private float _time;
        private float _duration;
        private bool _fading;

        private void Awake()
        {
            // The root is kept rather than this object, since only root objects survive scene
            // loads.
            DontDestroyOnLoad(transform.root.gameObject);

            GameObject canvasObj = new GameObject("FadeCanvas");
            canvasObj.transform.SetParent(transform, false);
            canvasObj.AddComponent<Canvas>().sortingOrder = 1000;

            GameObject imageObj = new GameObject("FadeImage");
            imageObj.transform.SetParent(canvasObj.transform, false);
            _image = imageObj.AddComponent<Image>();
            _image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            _image.color = new Color(0f, 0f, 0f, 0f);
        }

        private void Update()
        {
            if (!_fading)
            {
                return;
            }
            _time += Time.deltaTime;
            // Example: alpha 1 to 0 over 0.5 s gives 0.5 at 0.25 s; once the duration is reached
            // the alpha is set exactly to the target.
            SetAlpha(_time >= _duration ? _to : Mathf.Lerp(_from, _to, _time / _duration));
            _fading = _time < _duration;
        }

        public void FadeIn(float sec)
        {
            StartFade(_image.color, 0f, sec);
        }

        public void FadeOut(float sec)
        {
            StartFade(Color.black, 1f, sec);
        }

        public void FadeWhiteOut(float sec)
        {
            StartFade(Color.white, 1f, sec);
        }

        public bool IsFading()
        {
            return _fading;
        }

        private void StartFade(Color color, float to, float sec)
        {
            _from = _image.color.a;
            // Only the colour changes here and alpha stays, so a new fade continues from the
            // current alpha without a jump.
            _image.color = new Color(color.r, color.g, color.b, _from);
            _to = to;
            _time = 0f;
            _duration = sec;
            // Zero or negative seconds set the target at once and never reach Update's division by
            // the duration.
            _fading = sec > 0f;
            if (!_fading)
            {
                SetAlpha(to);
            }
        }

        private void SetAlpha(float alpha)
        {
            Color c = _image.color;
            _image.color = new Color(c.r, c.g, c.b, alpha);
        }
    }
}
