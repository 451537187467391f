using System.Collections.Generic;

/// <summary>
/// A route: the station it starts from and its depots (the stretches to each next station).
/// </summary>
public class RouteData
{
    public goRouteManager.eStationType _startStationType;
    public List<DepotData> _depotDataList = new List<DepotData>();

    public bool IsLastDepotData(int index)
    {
        return index >= _depotDataList.Count - 1;
    }
}

/// <summary>
/// One stretch of the route: the station reached, its time of day and map, the cruising speed and
/// the events of each zone on the way.
/// </summary>
public class DepotData
{
    public goRouteManager.eStationType stationType;
    public goRouteManager.eTimeZone _timeZone;
    public goRouteManager.eStationId _destination;
    /// <summary>
    /// Background map, 1 to 17 (17 is the tunnel).
    /// </summary>
    public int _mapId;
    public int actualSpeed;
    public List<DepotEventData> _depotEventDataList = new List<DepotEventData>();
}

/// <summary>
/// A zone event: arg 0 is a tunnel, 5 a map change.
/// </summary>
public class DepotEventData
{
    public int _eventId;
    public int _eventArg;
}
