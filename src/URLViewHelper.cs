/*
 * Opens fixed information and support web pages in the external browser through
 * Application.OpenURL. SupportAppPageOpen builds a query string for the support form from the app
 * version, the user ID field, the device model and the operating system.
 */
using UnityEngine;

public class URLViewHelper {

    #region 利用規約
    public static readonly string TermsUrl = "http://www.toyvendor.example/products/set/terms.htm";
    public static readonly string PolicyUrl = "http://www.toyvendor.example/privacypolicy/index.html";
    public static readonly string InfoUrl = "http://www.toyvendor.example/products/set/index.htm";
    public static readonly string masconUrl = "http://www.toyvendor.example/products/controller/index.htm";

    // ユーザーサポートURLで使うユーザーID
    public static readonly string userID = "YOUR_USER_ID";

    // 各URL
    public static readonly string supportAppUrl = "https://support.toyvendor.example/app/";
    public static readonly string supportToyUrl = "http://www.toyvendor.example/support/privacypolicy.html";

    public static void TermsURLOpen() {
        Application.OpenURL(TermsUrl);
    }

    public static void PolicyURLOpen() {
        Application.OpenURL(PolicyUrl);
    }

    public static void SupportAppPageOpen() {
        string url = supportAppUrl
                + "form.cgi"
                + "?form_title=5"
                + "&form_app_version=" + WWW.EscapeURL(Application.version)
                + "&form_userid=" + WWW.EscapeURL(userID)
                + "&form_device=" + WWW.EscapeURL(SystemInfo.deviceModel)      // 機種
                + "&form_os_version=" + WWW.EscapeURL(SystemInfo.operatingSystem)      // OSバージョン
                 ;

        Application.OpenURL(url);
    }

    public static void SupportToyPageOpen() {
        Application.OpenURL(supportToyUrl);
    }

    public static void InfoURLOpen() {
        Application.OpenURL(InfoUrl);
    }

    public static void MasconInfoURLOpen() {
        Application.OpenURL(masconUrl);
    }
    #endregion
}
