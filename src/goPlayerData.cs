using Framework;

/// <summary>
/// The motorman run's current time zone (goRouteManager.eTimeZone) and background map number.
/// Outlives scene loads.
/// </summary>
public class goPlayerData : goSingletonBehaviour<goPlayerData>
{
    private int _timeZone;
    private int _bgNo;

    private void Awake()
    {
        DontDestroyOnLoad(transform.root.gameObject);
    }

    public int GetTimeZone()
    {
        return _timeZone;
    }

    public void SetTimeZone(int timeZone)
    {
        _timeZone = timeZone;
    }

    public int GetBgNo()
    {
        return _bgNo;
    }

    public void SetBgNo(int bgNo)
    {
        _bgNo = bgNo;
    }
}
