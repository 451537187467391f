using System.Collections.Generic;
using Framework;

/// <summary>
/// Route data of the motorman run and its progress: the fraction of the current section between
/// two stations, and the stations passed so far.
/// </summary>
public class goRouteManager : goSingletonBehaviour<goRouteManager>
{
    public enum eTimeZone
    {
        Noon,
        Evening,
        Night,
    }

    public enum eStationId
    {
        Tokyo,
        ShinYokohama,
        Nagoya,
        Kyoto,
        ShinOsaka,
    }

    public enum eRouteId
    {
        BulletTrain_N700A,
    }

    /// <summary>
    /// Station building shown at a stop: 0 and 1 pick "Station/station00_Canvas" and station01.
    /// </summary>
    public enum eStationType
    {
        Station00,
        Station01,
    }

    /// <summary>
    /// Depot the route starts from; it picks the route guide strip.
    /// </summary>
    public enum eDepot
    {
        Tokyo,
    }

    private int _depotIndex;
    private float _sectionPer;

    public RouteData GetRouteData(eRouteId routeId)
    {
        RouteData route = new RouteData();
        route._startStationType = eStationType.Station00;
        route._depotDataList = new List<DepotData>
        {
            CreateDepot(eStationType.Station01, eTimeZone.Noon, eStationId.ShinYokohama, 1, 100, 0),
            CreateDepot(eStationType.Station00, eTimeZone.Noon, eStationId.Nagoya, 3, 120, 5),
            CreateDepot(eStationType.Station01, eTimeZone.Evening, eStationId.Kyoto, 6, 110, 0),
            CreateDepot(eStationType.Station00, eTimeZone.Night, eStationId.ShinOsaka, 9, 100, 5),
        };
        return route;
    }

    private DepotData CreateDepot(eStationType stationType, eTimeZone timeZone, eStationId destination, int mapId, int actualSpeed, int eventArg)
    {
        DepotData depot = new DepotData();
        depot.stationType = stationType;
        depot._timeZone = timeZone;
        depot._destination = destination;
        depot._mapId = mapId;
        depot.actualSpeed = actualSpeed;
        depot._depotEventDataList = new List<DepotEventData> { new DepotEventData { _eventId = 0, _eventArg = eventArg } };
        return depot;
    }

    public eDepot GetDepot()
    {
        return eDepot.Tokyo;
    }

    public int GetDepotIndex()
    {
        return _depotIndex;
    }

    public float GetSectionPer()
    {
        return _sectionPer;
    }

    /// <summary>
    /// 各駅通過判定: a station is passed when the section reaches 1.
    /// </summary>
    public void SetSectionPer(float per)
    {
        if (per >= 1f && _sectionPer < 1f)
        {
            _depotIndex++;
        }
        _sectionPer = per;
    }
}
