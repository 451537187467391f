/// <summary>
/// 処理中インジケーター。FENVILORIndicatorManagerにレイアウト名を渡して表示・消去する
/// </summary>
public class IndicatorManager : FENVILORIndicatorManager
{
    /// <summary>
    /// The layout name Show receives each time Start runs.
    /// </summary>
    private const string LayoutName = "indicator";

    private static IndicatorManager instance;

    public static IndicatorManager Instance
    {
        get
        {
            // Made on first use and kept in the static field, so every later access returns that
            // same object.
            if (instance == null)
            {
                instance = new IndicatorManager();
            }
            return instance;
        }
    }

    public void Start()
    {
        Show(LayoutName);
    }

    public void Stop()
    {
        Dismiss();
    }
}
