/*
 * Drives the scrolling track scenery. Each record in _trackObjDataList holds the kind and position
 * of one rail, sub-rail or tree. Every frame, Update slides all records, and the objects of active
 * ones, along z by minus the train's speed value. Once total travel passes minus one FIELD_WIDTH,
 * new pairs are queued one width beyond the farthest record of their kind. updateTrackObjData then
 * spawns objects for records inside a creation window and destroys active ones outside a wider
 * deletion window. Start builds one root per kind, loads the per-map textures and seeds records,
 * so SetMode must come before Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;

public class goTrackObjManager : goBehaviourBase {
    public enum eMode{
        Neutral,
        Capture,
    }
    public enum eTrackObjKind{
        None = 0,
        Rail,
        SubRail,
        Tree,
        Num
    }

    /// <summary>
    /// Record for one piece. _Active turns true once a GameObject exists for it, and _Obj and
    /// _TrackObjBase then point at that object.
    /// </summary>
    public class TrackObjData{
        public eTrackObjKind _Kind;
        public Vector3 _Pos;
        public GameObject _Obj;
        public goTrackObjBase _TrackObjBase;
        public bool _Active;
        public TrackObjData(){
            _Kind = eTrackObjKind.None;
            _Pos = Vector3.zero;
            _Obj = null;
            _TrackObjBase = null;
            _Active = false;
        }
    }
    /// <summary>
    /// Spacing between consecutive pieces along z. The spawn step and the bounds of both windows
    /// are multiples of it.
    /// </summary>
    private const float FIELD_WIDTH = 22.9f;
    private const float FIELD_WIDTH_HALF = 11.45f;
    private eMode _mode = eMode.Neutral;
    private List<TrackObjData> _trackObjDataList = new List<TrackObjData>();
    private List<goTrackObjBase> _trackObjList = new List<goTrackObjBase>();
    private GameObject[] _rootGameObj = new GameObject[(int)eTrackObjKind.Num];
    private Texture[] _bgObjTexture = new Texture[(int)TrackDeclaration.eMapNo.Num];
    /// <summary>
    /// Z travel since the last spawn check wrapped.
    /// </summary>
    private float _moveFieldWidth = 0.0f;

    public void SetMode(eMode mode)
    {
        _mode = mode;
    }

    public Texture GetBgObjTexture(int bgNo){
        if(0<=bgNo && bgNo <(int)TrackDeclaration.eMapNo.Num){
            return _bgObjTexture[bgNo];
        }
        return null;
    }

    public virtual void Start()
    {
        for (int i=0;i< (int)eTrackObjKind.Num;++i) {
            string kind = System.Enum.GetName(typeof(eTrackObjKind), i);

            _rootGameObj[i] = new GameObject(kind);
            _rootGameObj[i].transform.SetParent(this.transform);
            _rootGameObj[i].transform.localPosition = Vector3.zero;
            _rootGameObj[i].transform.localRotation = Quaternion.identity;
        }

        for (int i=0;i<(int)TrackDeclaration.eMapNo.Num;++i) {
            // Zero-pads the index, so map 3 loads Track/Texture/Bg/bg03_obj00. A missing resource
            // leaves a null slot, which means no trees are seeded for that map.
            string path = "Track/Texture/Bg/bg"+string.Format("{0:00}", i)+"_obj00";
            _bgObjTexture[i] = Resources.Load<Texture>(path);
        }
        initObj();
    }

    public virtual void Update()
    {
        goTrackScene trackScene = goTrackScene.Instance;
        goTrain train = trackScene.GetTrain();
        Vector3 lvec = new Vector3(0.0f,0.0f,-train.GetSpeedPer());

        foreach (TrackObjData data in _trackObjDataList) {
            // Inactive records move too, so they drift into the creation window.
            data._Pos += lvec;
            if(data._Active && data._Obj!=null){
                data._TrackObjBase.AddPos(lvec);
            }
        }
        _moveFieldWidth += lvec.z;
        // Travel toward positive z only wraps the counter and spawns nothing.
        if (_moveFieldWidth > FIELD_WIDTH)
        {
            _moveFieldWidth -= FIELD_WIDTH;
        }
        else if(_moveFieldWidth < -FIELD_WIDTH){
            // Each mode seeds only one family, so one of the two lookups finds nothing and only
            // that family keeps extending. If the farthest rail is at z 250, the new pair goes to
            // 272.9.
            TrackObjData data = getTrackObjDataPosTop(eTrackObjKind.Rail);
            if(data!=null){
                Vector3 pos = data._Pos;
                pos.z+=FIELD_WIDTH;

                CreateTrackObjData(eTrackObjKind.Rail,pos);
                CreateTrackObjData(eTrackObjKind.SubRail,pos);
            }

            data = getTrackObjDataPosTop(eTrackObjKind.Tree);
            if(data!=null){
                Vector3 pos = data._Pos;
                pos.z+=FIELD_WIDTH;
                // Trees come in pairs at x = 30 and x = -30 at the same depth.
                pos.x = 30.0f;
                CreateTrackObjData(eTrackObjKind.Tree,pos);
                pos.x = -30.0f;
                CreateTrackObjData(eTrackObjKind.Tree,pos);
            }

            _moveFieldWidth += FIELD_WIDTH;
        }
        updateTrackObjData();
    }
    public void initObj(){
        if(_mode == eMode.Capture){
            // Capture seeds twelve rail and sub-rail pairs from z 0 to 251.9, and no trees.
            for (int i = 0; i < 12; ++i) {
                Vector3 vec = new Vector3(0,0,FIELD_WIDTH * i);
                CreateTrackObjData(eTrackObjKind.Rail,vec);
                CreateTrackObjData(eTrackObjKind.SubRail,vec);
            }
        }
        else{
            int bgNo = goSingletonBehaviour<goPlayerData>.Instance.GetBgNo();
            Texture tex =  GetBgObjTexture(bgNo);

            // Starting at i = -1 puts a tree pair at z -22.9. With no texture for the map, no
            // trees are seeded.
            for (int i = -1; i < 12; ++i) {
                Vector3 vec = new Vector3(0,0,FIELD_WIDTH * i);
                if(tex!=null){
                    vec.x = 30.0f;
                    CreateTrackObjData(eTrackObjKind.Tree,vec);
                    vec.x = -30.0f;
                    CreateTrackObjData(eTrackObjKind.Tree,vec);
                }
            }
        }
    }

    public void CreateTrackObjData(eTrackObjKind kind,Vector3 pos){
        TrackObjData data = new TrackObjData();
        data._Kind = kind;
        data._Pos = pos;
        data._Obj = null;
        data._Active = false;
        _trackObjDataList.Add(data);
    }

    private TrackObjData getTrackObjDataPosTop(eTrackObjKind kind){
        TrackObjData retData = null;
        // The strict comparison keeps the first record found on ties. Returns null if no record
        // has this kind.
        float z = float.MinValue;
        foreach(TrackObjData data in _trackObjDataList){
            if(data._Kind == kind && data._Pos.z > z ){
                z = data._Pos.z;
                retData = data;
            }
        }
        return retData;
    }

    private TrackObjData getTrackObjDataPosBack(eTrackObjKind kind){
        TrackObjData retData = null;
        float z = float.MaxValue;
        foreach(TrackObjData data in _trackObjDataList){
            if(data._Kind == kind && data._Pos.z < z){
                z = data._Pos.z;
                retData = data;
            }
        }
        return retData;
    }

    private void updateTrackObjData(){
        // Deletion waits for a second loop because deleteTrackObj removes from _trackObjDataList,
        // which must not change during the foreach.
        List<TrackObjData> deleteList = new List<TrackObjData>(); 

        foreach (TrackObjData data in _trackObjDataList) {
            if(!data._Active){
                if(isCreateTrackObj(data)){
                    createTrackObj(data);
                }
            }
            else{
                if(isDeleteTrackObj(data)){
                    deleteList.Add(data);
                }
            }
        }

        foreach (TrackObjData data in deleteList) {
            deleteTrackObj(data);
        }
    }

    private bool isCreateTrackObj(TrackObjData data){
        switch(data._Kind){
            case eTrackObjKind.Rail:
            case eTrackObjKind.SubRail:{
                    // Rails spawn for z in [-22.9, 229] and are deleted at z <= -68.7 or z >=
                    // 274.8, so a freshly created rail is never inside the deletion range.
                    if( data._Pos.z >= -FIELD_WIDTH && data._Pos.z <=  FIELD_WIDTH * 10){
                        return true;
                    }
                }
                break;
            case eTrackObjKind.Tree:{
                    // Trees spawn for z in [-22.9, 320.6] and are deleted at z <= -68.7 or z >=
                    // 366.4.
                    if( data._Pos.z >= -FIELD_WIDTH && data._Pos.z <=  320.6f){
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    private bool isDeleteTrackObj(TrackObjData data){
        switch(data._Kind){
            case eTrackObjKind.Rail:
            case eTrackObjKind.SubRail:{
                    if( data._Pos.z <= -68.7f || data._Pos.z >=  FIELD_WIDTH * 12.0f){
                        return true;
                    }
                }
                break;
            case eTrackObjKind.Tree:{
                    if( data._Pos.z <= -68.7f || data._Pos.z >=  366.4f){
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    private void createTrackObj(TrackObjData data){
        GameObject obj = null;
        goTrackObjBase trackObj = null;
        switch(data._Kind){
            case eTrackObjKind.Rail:{
                obj = new GameObject("RailObj");
                trackObj = obj.AddComponent<goTRailObj>();
            }
            break;
            case eTrackObjKind.SubRail:{
                // SubRail uses the same component, and goTRailObj reads the record's kind to
                // offset it.
                obj = new GameObject("RailObj");
                trackObj = obj.AddComponent<goTRailObj>();
            }
            break;
            case eTrackObjKind.Tree:{
                obj = new GameObject("TreeObj");
                trackObj = obj.AddComponent<goTTreeObj>();
            }
            break;
        }
        if(obj!=null){
            // The manager and the record are handed over here, before the component's first Update
            // reads them in seqInit.
            obj.transform.SetParent(_rootGameObj[(int)data._Kind].transform);
            trackObj.SetTrackObjManager(this);
            trackObj.SetTrackObjData(data);
            data._Obj = obj;
            data._TrackObjBase = trackObj;
            data._Active = true;
        }
    }

    /// <summary>
    /// Moves every record and live object by an arbitrary delta, with the same counter logic as
    /// Update. Only rails are extended here, and the width is added back only when a rail record
    /// exists.
    /// </summary>
    public void AddPos(Vector3 addPos){
        goTrackScene trackScene = goTrackScene.Instance;
        goTrain train = trackScene.GetTrain();

        foreach (TrackObjData data in _trackObjDataList) {
            data._Pos += addPos;
            if(data._Active && data._Obj!=null){
                data._TrackObjBase.AddPos(addPos);
            }
        }
        _moveFieldWidth += addPos.z;
        if (_moveFieldWidth > FIELD_WIDTH)
        {
            _moveFieldWidth -= FIELD_WIDTH;
        }
        else if(_moveFieldWidth < -FIELD_WIDTH){
            TrackObjData data = getTrackObjDataPosTop(eTrackObjKind.Rail);
            if(data!=null){
                Vector3 pos = data._Pos;
                pos.z+=FIELD_WIDTH;
                _moveFieldWidth += FIELD_WIDTH;
                CreateTrackObjData(eTrackObjKind.Rail,pos);
                CreateTrackObjData(eTrackObjKind.SubRail,pos);
            }
        }

    }

    private void deleteTrackObj(TrackObjData data){
        if(data._Obj!=null){
            // Unity's Destroy takes effect at the end of the frame, but the record leaves the list
            // now.
            Destroy(data._Obj);
        }
        _trackObjDataList.Remove(data);
    }

    public void DeleteTreeObj(){
        int i = 0;
        // The index advances only when nothing is removed, because Remove shifts later items down
        // one place.
        while (i < _trackObjDataList.Count) {
            TrackObjData data = _trackObjDataList[i];
            if(data._Kind == eTrackObjKind.Tree){
                deleteTrackObj(data);
            }
            else{
                ++i;    
            }
        }
    }

}
