/// <summary>
/// VideoMoivie管理用クラス
/// OpenやCloseがはく行動のムービーになる
/// </summary>
public class DepartureMovieFile
{
    /// <summary>
    /// Together with MovieExtention and the id chosen in the constructor, this builds names of the
    /// form prefix_id_NN.extension, e.g. mov_b_00.mp4 for the Shinkansen door-open movie.
    /// </summary>
    private static readonly string MoviePrefix = "mov";
    private static readonly string MovieExtention = "mp4";

    //ムービー番号
    private string movieId;

    /// <summary>
    /// 列車の種別から移動ファイルを作る
    /// </summary>
    /// <param name="type">列車種別</param>
    public DepartureMovieFile(TrainType type)
    {
        // Each train type maps to one letter id. A type not listed here leaves movieId null, and
        // string.Format then writes it as empty, giving names such as mov__00.mp4.
        switch (type)
        {
            case TrainType.Hokkaido:
                movieId = "a";
                break;
            case TrainType.Shinkansen:
                movieId = "b";
                break;
            case TrainType.Tokkyuu:
                movieId = "c";
                break;
            case TrainType.Tsuukin:
                movieId = "d";
                break;
        }
    }

    //ドアを開けるときのムービーファイル名
    public string Open
    {
        get
        {
            // The two-digit suffix gives the step order: 00 open, 01 get off, 02 get on, 03 close,
            // 04 departure.
            return string.Format("{0}_{1}_00.{2}", MoviePrefix, movieId, MovieExtention);
        }
    }

    //荷物を置きに行くムービーフィル
    public string GetOff
    {
        get
        {
            return string.Format("{0}_{1}_01.{2}", MoviePrefix, movieId, MovieExtention);
        }
    }

    //荷物を回収しにいくムービーファイル
    public string GetOn
    {
        get
        {
            return string.Format("{0}_{1}_02.{2}", MoviePrefix, movieId, MovieExtention);
        }
    }

    //ドアを閉じるムービー
    public string Close
    {
        get
        {
            return string.Format("{0}_{1}_03.{2}", MoviePrefix, movieId, MovieExtention);
        }
    }

    //出発を行うムービー
    public string Departure
    {
        get
        {
            return string.Format("{0}_{1}_04.{2}", MoviePrefix, movieId, MovieExtention);
        }
    }
}
