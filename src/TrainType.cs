/// <summary>
/// 列車の種別
/// </summary>
public enum TrainType
{
    Hokkaido,
    Shinkansen,
    Tokkyuu,
    Tsuukin,
}
