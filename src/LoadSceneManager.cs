/// <summary>
/// Scene loading: once a scene has finished loading, the loading indicator goes away.
/// </summary>
public class LoadSceneManager
{
    private static LoadSceneManager instance;

    public static LoadSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LoadSceneManager();
            }
            return instance;
        }
    }

    public void LoadingEndCallback()
    {
        IndicatorManager.Instance.Stop();
    }
}
