using System.Collections.Generic;

/// <summary>
/// 録画の記録(撮影日+ファイル名 → パス)を PlayerData.SaveDictionary/LoadDictionary で保存した辞書として持つ
/// </summary>
public class IOSRecordManager
{
    public const string RecordDictionaryKey = "IOSRecordDictionary";

    private static IOSRecordManager instance;

    private Dictionary<string, string> recordDictionary;

    private IOSRecordManager()
    {
    }

    public static IOSRecordManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IOSRecordManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads the saved dictionary (empty when none is saved). A stored type outside the
    /// allowed ones throws SerializationException.
    /// </summary>
    public void Init()
    {
        recordDictionary = PlayerData.LoadDictionary<string, string>(RecordDictionaryKey);
    }

    public Dictionary<string, string> LoadDictionary()
    {
        if (recordDictionary == null)
        {
            Init();
        }
        return recordDictionary;
    }
}
