/*
 * Asset holding one mode's setup: its train type, the ordered stations, the station and meter
 * prefabs, and two speed thresholds. All values come from serialized data and are read-only at
 * runtime.
 */
using System.Collections.Generic;
using UnityEngine;

public class IRModeData : ScriptableObject
{
    [SerializeField]
    private TrainType trainType;
    [SerializeField]
    private List<StationName> stations;
    [SerializeField]
    private GameObject stationPrefab;
    [SerializeField]
    private GameObject meterPrefab;
    //ここが気持ち速ければ
    [SerializeField]
    private float highSpeed;
    //ここが気持ち遅ければ
    [SerializeField]
    private float lowSpeed;

    public TrainType TrainType
    {
        get { return trainType; }
    }

    public StationNameList GetStations()
    {
        // Builds a new StationNameList around the stored list on every call.
        return new StationNameList(stations);
    }

    public GameObject StationPrefab
    {
        get { return stationPrefab; }
    }

    public GameObject MeterPrefab
    {
        get { return meterPrefab; }
    }

    public float HighSpeed
    {
        get { return highSpeed; }
    }

    public float LowSpeed
    {
        get { return lowSpeed; }
    }
}
