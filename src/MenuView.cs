/*
 * Connects each of the five menu buttons to one MenuController start method through the button's
 * onClickedSelf event, so a press runs the matching controller method.
 */
using UnityEngine;

/// <summary>
/// The menu's buttons, each a ButtonInScrollRect, wired to the matching MenuController.Start* method.
/// </summary>
public class MenuView : MonoBehaviour
{
    [SerializeField]
    private ButtonInScrollRect controlModeButton;

    [SerializeField]
    private ButtonInScrollRect mortormanModeButton;

    [SerializeField]
    private ButtonInScrollRect videoButton;

    [SerializeField]
    private ButtonInScrollRect howtoButton;

    [SerializeField]
    private ButtonInScrollRect appOptionButton;

    /// <summary>
    /// Handlers are added with +=, so every Init call adds another subscription; calling it twice
    /// makes one press run the controller method twice.
    /// </summary>
    public void Init(MenuController controller)
    {
        controlModeButton.onClickedSelf += controller.StartControlMode;
        mortormanModeButton.onClickedSelf += controller.StartMortormanMode;
        videoButton.onClickedSelf += controller.StartVideo;
        howtoButton.onClickedSelf += controller.StartHowto;
        appOptionButton.onClickedSelf += controller.StartAppOption;
    }
}
