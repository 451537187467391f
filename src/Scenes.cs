/// <summary>
/// Scene names. Terms is the first scene; Caution is the warnings after it, MasconCaution the notice
/// before a drive with the toy controller.
/// </summary>
public static class Scenes
{
    public const string Terms = "Terms";
    public const string Caution = "Caution";
    public const string Opening = "Opening";
    public const string Menu = "Menu";
    public const string Howto = "Howto";
    public const string AppOption = "AppOption";
    public const string ControlModeOption = "ControlModeOption";
    public const string MasconCaution = "MasconCaution";
    public const string ControlMode = "ControlMode";
    public const string MortormanModeCaution = "MortormanModeCaution";
    public const string MortormanMode = "MortormanMode";
    public const string Video = "Video";
}
