/*
 * Terms gate. A PlayerPrefs flag decides whether the terms are shown. Once consent has been given,
 * later launches show the logo for one second and go straight to the caution scene. Consent needs
 * both the agreement and privacy toggles on; otherwise a dialog asks the user to check both.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TermsSceneController : MonoBehaviour
{
    private static readonly String PrefKeyTermsShow = "TermsShow";

    private static readonly int TermsShow = 0;
    private static readonly int TermsNotShow = 1;
    
    [SerializeField]
    private GameObject logo;
    
    private bool agreement;

    private bool privasy;

    /// <summary>
    /// The stored values are inverted: 0 means show and 1 means don't. A missing key defaults to 0,
    /// so a first launch shows the terms. The setter saves PlayerPrefs immediately.
    /// </summary>
    private bool needShowTerms
    {
        get
        {
            return PlayerPrefs.GetInt(PrefKeyTermsShow, TermsShow) == TermsShow;
        }
        set
        {
            PlayerPrefs.SetInt(PrefKeyTermsShow, value ? TermsShow : TermsNotShow);
            PlayerPrefs.Save();
        }
    }
    
    private void Awake()
    {
        if (needShowTerms)
        {
            // The logo stays hidden while the terms are on screen. NextScene turns it on.
            logo.SetActive (false);
        }
        else
        {
            StartCoroutine(NextScene());
        }
    }

    public void OnClickAgreement()
    {
        URLViewHelper.TermsURLOpen();
    }

    public void OnValueChangedAgreement(bool flag)
    {
        agreement = flag;
    }

    public void OnClickPrivasyPolicy()
    {
        URLViewHelper.PolicyURLOpen();
    }
    
    public void OnValueChangedPrivasy(bool flag)
    {
        privasy = flag;
    }

    public void OnClickConsent()
    {
        if (agreement && privasy)
        {
            StartCoroutine(NextScene());
            return;
        }
        String title = "利用規約";
        String message = "利用規約、プライバシーポリシーともにご確認の上チェックを入れてから同意するボタンを押してください。";
        DialogComponent.Show(title, message, () => {
        });
        return;
    }

    private IEnumerator NextScene()
    {
        this.logo.SetActive(true);
        // The flag is stored before the one-second wait, so consent persists even if the scene
        // change never completes.
        needShowTerms = false;
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(Scenes.Caution);
    }
}
