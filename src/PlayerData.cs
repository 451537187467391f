/*
 * Reads and writes the app's settings through PlayerPrefs behind a lazily created singleton. Each
 * getter turns the stored int back into a SwitchSelect with its own default, folding values
 * outside that setting's states into OFF or ON. Movie file names are kept under numbered keys
 * MovieNo_0, MovieNo_1 and so on. Dictionaries are stored as Base64 text of a binary-formatted
 * object, with the types allowed on load limited by RestrictedBinder. Setters only write to
 * PlayerPrefs; Save writes them to disk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class PlayerData
{
    /// <summary>
    /// One enum serves every setting, stored as ints 0 to 5. On/off switches use OFF and ON, the
    /// play-time alert uses Min10 and Min30, and drunk measures use Strength and Weak.
    /// </summary>
    public enum SwitchSelect
    {
        OFF = 0,
        ON,
        Min10,
        Min30,
        Strength,
        Weak
    }

    private static PlayerData instane;
    private PlayerData()
    {

    }

    public static PlayerData Instance
    {
        get
        {
            if (instane == null)
            {
                instane = new PlayerData();
            }
            return instane;
        }
    }

    /// <summary>
    /// Key names in PlayerPrefs. MovieNo is a prefix to which the list index is appended.
    /// </summary>
    public static readonly string MasconMode = "Mascon";
    public static readonly string TimeChange = "TimeChange";
    public static readonly string WeatherChange = "Weather";
    public static readonly string DreamDoor = "DreamDoor";
    public static readonly string PlayTimeAlert = "PlayTime";
    public static readonly string DrunkMeasures = "DrunkMeasures";
    public static readonly string MovieNo = "MovieNo_";
    public static readonly string DrivingSheet = "DrivingSheet";
    public static readonly string PlayMovieIndex = "PlayMovieIndex";
    public static readonly string WifiConnect = "WifiConnect";

    public SwitchSelect GetMasconMode()
    {
        // Masconはデフォルト OFF
        int sw = PlayerPrefs.GetInt(MasconMode, (int)SwitchSelect.OFF);
        // Any stored value other than 0 reads as ON, so a Strength (4) written under this key
        // still gives ON.
        if (sw == (int)SwitchSelect.OFF)
        {
            return SwitchSelect.OFF;
        }
        return SwitchSelect.ON;
    }

    public SwitchSelect GetTimeChange()
    {
        // Time切替はデフォルト ON
        int sw = PlayerPrefs.GetInt(TimeChange, (int)SwitchSelect.ON);
        if (sw == (int)SwitchSelect.OFF)
        {
            return SwitchSelect.OFF;
        }
        return SwitchSelect.ON;
    }

    public SwitchSelect GetWeatherChange()
    {
        // Weather切替はデフォルト ON
        int sw = PlayerPrefs.GetInt(WeatherChange, (int)SwitchSelect.ON);
        if (sw == (int)SwitchSelect.OFF)
        {
            return SwitchSelect.OFF;
        }
        return SwitchSelect.ON;
    }

    public SwitchSelect GetDreamDoor()
    {
        // DreamDoorはデフォルト OFF
        int sw = PlayerPrefs.GetInt(DreamDoor, (int)SwitchSelect.OFF);
        if (sw == (int)SwitchSelect.OFF)
        {
            return SwitchSelect.OFF;
        }
        return SwitchSelect.ON;
    }

    public SwitchSelect GetPlayTimeAlert()
    {
        // アラートはデフォルト OFF
        int sw = PlayerPrefs.GetInt(PlayTimeAlert, (int)SwitchSelect.OFF);
        // Only Min10 (2) and Min30 (3) are kept. ON (1) or any other value reads as OFF.
        if (sw == (int)SwitchSelect.Min10)
        {
            return SwitchSelect.Min10;
        }else if (sw == (int)SwitchSelect.Min30)
        {
            return SwitchSelect.Min30;
        }

        return SwitchSelect.OFF;
    }

    public SwitchSelect GetDrunkMeasures()
    {
        // DrunkMeasuresはデフォルト OFF
        int sw = PlayerPrefs.GetInt(DrunkMeasures, (int)SwitchSelect.OFF);
        // Only Strength (4) and Weak (5) are kept; everything else reads as OFF.
        if( sw == (int)SwitchSelect.Strength)
        {
            return SwitchSelect.Strength;
        }else if( sw == (int)SwitchSelect.Weak)
        {
            return SwitchSelect.Weak;
        }

        return SwitchSelect.OFF;
    }

    public SwitchSelect GetDrivingSheet()
    {
        // DrivingSheetはデフォルト ON
        int sw = PlayerPrefs.GetInt(DrivingSheet, (int)SwitchSelect.ON);
        if (sw == (int)SwitchSelect.OFF)
        {
            return SwitchSelect.OFF;
        }
        return SwitchSelect.ON;
    }

    public int GetPlayMovieIndex()
    {
        // Returns -1 when nothing has been stored.
        return PlayerPrefs.GetInt(PlayMovieIndex, -1);
    }

    public int GetWifiConnect()
    {
        return PlayerPrefs.GetInt(WifiConnect, 0);
    }


    /// <summary>
    /// Writes without saving, so call Save to persist. The int overload lets callers store raw
    /// values such as an index.
    /// </summary>
    public void SetSwitch(string key, SwitchSelect sw)
    {
        PlayerPrefs.SetInt(key, (int)sw);
    }

    public void SetSwitch(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    public void SetMovieFileName(string filename)
    {
        // The new name goes at the first free index: with MovieNo_0 and MovieNo_1 set, it is
        // written to MovieNo_2.
        var nameList = MovieNameList();
        int count = nameList.Count;

        PlayerPrefs.SetString(MovieNo + string.Empty + count, filename);    //int to stringでエラー発生
    }

    public List<string> MovieNameList()
    {
        List<string> nameList = new List<string>();
        int count = 0;
        // Reads MovieNo_0, MovieNo_1 and onward until a key is missing or empty. The list
        // therefore ends at the first gap, and entries after it are not returned.
        while (true)
        {
            string name = PlayerPrefs.GetString(MovieNo + string.Empty + count, string.Empty);
            if (name.Equals(string.Empty)) { break; }
            nameList.Add(name);
            count++;
        }
        return nameList;
    }

    public bool IsMovieValueExist(string value)
    {
        int count = 0;
        while (true)
        {
            string name = PlayerPrefs.GetString(MovieNo + string.Empty + count, string.Empty);
            // The match is tested before the end test. The scan stops at the same first gap as
            // MovieNameList.
            if (name.Equals(value)) { return true; }
            if (name.Equals(string.Empty)) { break; }
            count++;
        }
        return false;
    }

    public static void SaveDictionary<Key,Value>(string key, Dictionary<Key,Value> value)
    {
        string strDic = Serialize(value);

        PlayerPrefs.SetString(key, strDic);
    }

    public static Dictionary<Key, Value> LoadDictionary<Key, Value>(string key)
    {
        // A missing key gives an empty dictionary instead of an error.
        if (PlayerPrefs.HasKey(key))
        {
            string strDic = PlayerPrefs.GetString(key);
            return Deserialize<Dictionary<Key, Value>>(strDic);
        }

        return new Dictionary<Key, Value>();
    }

    static string Serialize<T>(T obj)
    {
        var serializer = new BinaryFormatter();
        var stream = new MemoryStream();

        serializer.Serialize(stream, obj);

        // The binary form is turned into Base64 so it can be stored as a PlayerPrefs string.
        return System.Convert.ToBase64String(stream.GetBuffer());
    }

    static T Deserialize<T>(string str)
    {
        var serializer = new BinaryFormatter();
        // The binder is set before Deserialize, so every type named in the data goes through
        // RestrictedBinder with T as its root.
        serializer.Binder = new RestrictedBinder(typeof(T));
        var stream = new MemoryStream(System.Convert.FromBase64String(str));

        return (T)serializer.Deserialize(stream);
    }

    // 保存したコレクションとその要素の型だけを復元する
    private sealed class RestrictedBinder : SerializationBinder
    {
        private readonly Type root;

        public RestrictedBinder(Type root)
        {
            this.root = root;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Unknown type names fail the same way as disallowed ones: both throw
            // SerializationException and abort the load.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// The allowed types are arrays of allowed types, primitives, string, the root type and the
        /// root's generic arguments. Generic types from System.Collections.Generic in the core
        /// library are also allowed when all their arguments pass. For T =
        /// Dictionary&lt;string,int&gt;, KeyValuePair&lt;string,int&gt;[] passes, while any class
        /// of the app itself is rejected.
        /// </summary>
        private bool IsAllowed(Type type)
        {
            if (type.IsArray) { return IsAllowed(type.GetElementType()); }
            if (type.IsPrimitive || type == typeof(string) || type == root) { return true; }
            foreach (Type arg in root.GetGenericArguments())
            {
                if (type == arg) { return true; }
            }
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic" && type.Assembly == typeof(object).Assembly)
            {
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg)) { return false; }
                }
                return true;
            }
            return false;
        }
    }
}
