/// <summary>
/// コントローラーの音を聞くマイク。goMicrophoneSourceの別名
/// </summary>
public class RemoteControllerObserver : goMicrophoneSource
{
}
