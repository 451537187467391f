/*
 * Runs a train-driving scene as a per-frame state machine. Update calls the handler in _method
 * indexed by _sequenceNo, and each handler advances its own _seqStep and changes sequence through
 * SetSequenceNo. After loading textures and building cameras, the train, screen-filling background
 * meshes and managers, the Capture sequence renders ten rail frames into textures. Run, LeftCurve
 * and RightCurve then cycle those frames through the rail material. Each leg goes from Departures
 * to Run, with tunnel, Spot and Event detours, then to Brake, which judges the stop and either
 * loops back to Departures or ends in Goal; fades from the shared goFadeManager gate most step
 * changes.
 */
using Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene object whose fields are shared state for all sequence handlers; a handler reads and writes
/// them directly rather than passing values between calls.
/// </summary>
public class goTrackScene : goSceneBase<goTrackScene>
{
    /// <summary>
    /// システムシーケンス.
    /// </summary>
    public enum eSequenceNo
    {
        /// <summary>
        /// Each value, read as an int, indexes the _method table built in Awake, so the order here
        /// and there must stay the same; Num has no entry in that table.
        /// </summary>
        Load = 0,
        LoadWait,
        Init,
        Capture,
        Run,
        Departures,
        Brake,
        Goal,
        Spot,
        Event,
        LeftCurve,
        RightCurve,
        Term,
        Num,
    }
    /// <summary>
    /// Length of one driving zone: checkEvent compares _trackScroll against it and updateDrive
    /// divides by it to get the section fraction passed to the route manager.
    /// </summary>
    public const float _OneZoneDistance = 500.0f;
    public const float _EventDistance = 200.0f;
    public const float _EventEndDistance = 275.0f;
    public const float _StopAddRateValue = 1.0f / 180.0f;
    public const float _AppearanceDistance = 190.0f;
    public const float _OccurrenceDistance = 25.0f;
    public const float _DifferenceDistance = 165.0f;
    /// <summary>
    /// Sequence handlers, one per eSequenceNo value from Load to Term; Update calls
    /// _method[_sequenceNo] once per frame.
    /// </summary>
    private Method[] _method;
    /// <summary>
    /// Current sequence as an int index into _method; it is assigned only in SetSequenceNo.
    /// </summary>
    private int _sequenceNo;
    /// <summary>
    /// Sub-step within the current sequence; SetSequenceNo resets it, and handlers also assign or
    /// increment it directly to move between their switch cases.
    /// </summary>
    private int _seqStep;
    /// <summary>
    /// Frame counter for timed waits, reset to 0 by the step that finishes waiting; being a float,
    /// each ++ adds 1.0.
    /// </summary>
    private float _seqWork;
    
    private delegate void Method();
    /// <summary>
    /// Judgement of the stop made in method_Brake; each state chooses its own deceleration,
    /// stop-rate cap, camera-follow speed and end message.
    /// </summary>
    private enum eStopState
    {
        Shortage,
        Exactly,
        Over,
    }

    private GameObject _cameraObj;
    private Camera _camera;
    private goTrackMainCameraCtrl _cameraCtrl;

    private GameObject _routeManagerObj;
    private goRouteManager _routeManager;
    private RouteData _routeData;

    /// <summary>
    /// Depot data for the current leg; method_Departures reads the previous leg's stationType from
    /// it before replacing it.
    /// </summary>
    private DepotData _depotData;
    /// <summary>
    /// Main camera culling mask saved in method_Init and restored when capture ends; the camera
    /// renders nothing in between.
    /// </summary>
    private int _cullingMask;

    private GameObject _trainObj;
    private goTrain _train;
    private GameObject _passTrainObj;

    private GameObject _captureCameraObj;
    private Camera _captureCamera;
    private GameObject _lightObj;

    private GameObject _trackObjManager;
    private goTrackObjManager _trackManager;

    private GameObject _bgCanvas;
    private Vector2 _bgWinOffset = Vector2.zero;

    /// <summary>
    /// Operation component on the current station canvas, assigned by createStation for ids 0 and
    /// 1.
    /// </summary>
    private goStationOperationBase _stationOperation;

    private GameObject _bgObj;
    private GameObject _landObj;
    private Material _bgMaterial;
    private Material _landMaterial;
    private Material _stationMaterial;
    private List<Texture> _railTexList = new List<Texture>();
    private List<Texture> _capTexList = new List<Texture>();
    private List<Texture> _bgTexList = new List<Texture>();

    private GameObject _railObj;
    private goModelBase _railModel;
    private Vector2 _offset = Vector2.zero;

    private Vector3 _stopStartPos = Vector3.zero;
    private Vector3 _stopEndPos = Vector3.zero;
    /// <summary>
    /// Stop gauge shown on the indicator: grows by speed times 0.01 per frame during braking and is
    /// judged against 0.625, 0.635, 0.79 and 0.8.
    /// </summary>
    private float _stopRate;
    private eStopState _stopState;
    private float _stopDiff;

    private float _speed;

    private GameObject _fieldCanvasObj;
    private goUIFieldIndicator _fieldIndicator;
    /// <summary>
    /// True while a field canvas exists; checkFieldObj creates at most one until Run clears this
    /// flag and destroys the canvas.
    /// </summary>
    private bool _fieldEnable;

    /// <summary>
    /// Argument of the current event from depot data, or 5 when leaving a tunnel; 0 starts the
    /// tunnel track and 5 changes the map when Run or Event resumes driving.
    /// </summary>
    private int _eventArg;
    /// <summary>
    /// Map chosen from mapID after a tunnel; checkFieldObj translates it into a field canvas
    /// number.
    /// </summary>
    private int _changeMapId;
    private int _eventIndex;
    private int _eventId = -1;
    /// <summary>
    /// Event count of the current depot set by setupDepot; checkEvent divides a zone into _eventNum
    /// + 1 parts.
    /// </summary>
    private int _eventNum = 1;
    /// <summary>
    /// True while driving the tunnel track (background 17); checkEvent then waits for the tunnel
    /// exit instead of the end of the zone.
    /// </summary>
    private bool _tunnel;
    private AudioSource _audioSource;
    private AudioClip _audioClip;
    /// <summary>
    /// mapID and stationID are parallel arrays: checkFieldObj finds _changeMapId in mapID and uses
    /// the stationID at the same index, and Run step 2 draws a random entry of mapID.
    /// </summary>
    private int[] mapID = { 6, 9, 11, 13 };
    private int[] stationID = { 0, 1, 3, 3 };

    private GameObject _spotCameraObj;
    private Camera _spotCamera;
    private GameObject _spotCanvasObj;
    private goUISpotIndicator _spotIndicator;

    private GameObject _eventCanvasObj;
    private goUIEventIndicator _eventIndicator;

    /// <summary>
    /// Distance driven in the current zone, added in updateDrive and reset to 0 when a zone ends or
    /// a leg starts.
    /// </summary>
    private float _trackScroll;
    /// <summary>
    /// Animation position reduced by 20 whenever it passes 20; its integer part picks the current
    /// rail and background texture frames.
    /// </summary>
    private float _bgScroll;
    /// <summary>
    /// Rail material that receives the ten captured frames; StartTrack also tints it per background
    /// number.
    /// </summary>
    public Material _usedMaterial;

    private GameObject _trainCanvasObj;
    private goUITrackIndicator _trackIndicator;

    /// <summary>
    /// Curve offset sent to the rail and background materials as _AddingMagnification: ramps to 2
    /// on left curves and to -2 on right curves, then back to 0.
    /// </summary>
    private float _addingMagnification;
    private int _depotIndex;

    private bool _capture;

    public Camera GetCamera()
    {
        return _camera;
    }

    public float GetAddingMagnification()
    {
        return _addingMagnification;
    }

    /// <summary>
    /// Switches the handler Update will call next and sets its step, 0 by default; the handler that
    /// calls this keeps running to its end, so later lines in the same frame still execute.
    /// </summary>
    public void SetSequenceNo(eSequenceNo sequenceNo, int seqStep = 0)
    {
        _sequenceNo = (int)sequenceNo;
        _seqStep = seqStep;
    }

    public goTrain GetTrain()
    {
        return _train;
    }

    // ローカル初期化.
    public virtual void Awake()
    {
        // Starts with the screen faded out at once, so later steps can wait on fades and fade in.
        // The mode controller is taken from the object named Main and the sound manager from the
        // scene.
        goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.0f);
        modeController = GameObject.Find("Main").gameObject.GetComponent<MortormanModeController>();
        soundPlayerManager = FindObjectOfType<IRModeSoundManager>();

        // シーケンステーブル.
        _method = new Method[]{
			this.method_Load,// eSequenceNo.Load = 0,
			this.method_LoadWait,// eSequenceNo.LoadWait,
			this.method_Init,// eSequenceNo.Init,
			this.method_Capture,
			this.method_Run,// eSequenceNo.Run,
			this.method_Departures,// eSequenceNo.Departures,
			this.method_Brake,// eSequenceNo.Brake,			
			this.method_Goal,// eSequenceNo.Goal,
			this.method_Spot,
            this.method_Event,
			this.method_LeftCurve,// eSequenceNo.LeftCurve,
			this.method_RightCurve,// eSequenceNo.RightCurve,
			this.method_Term,// eSequenceNo.Term,
		};

        // Sound lists: runAuto0 plays at the first departure and runAuto1 at later ones via
        // CheckSound, while runAuto2 to runAuto4 rotate in PlayAutoSound.
        nextAnnounceSet10 = Resources.Load<IRModeSoundSet>("Data/Sounds/MotormanMode/NextAnnounce10");
        departureGroup = new DepartureSoundGroup(soundPlayerManager);
        runGroup = new RunSoundGroup(soundPlayerManager);
        runAuto0 = new SoundPlayList(soundPlayerManager);
        runAuto0.AddData(LoadAudioClips("SoundExt", "chime02a", "6-A", "6-B", "7-A", "7-B"));

        runAuto1 = new SoundPlayList(soundPlayerManager);
        // Given a delegate instead of clips, so GetNextAnnounceAuto reads the depot index each
        // time it is invoked rather than once in Awake.
        runAuto1.AddDataFuncClips(GetNextAnnounceAuto);

        runAuto2 = new SoundPlayList(soundPlayerManager);
        runAuto2.AddData(LoadAudioClips("SoundExt", "chime02a", "9"));

        runAuto3 = new SoundPlayList(soundPlayerManager);
        runAuto3.AddData(Resources.Load<AudioClip>("SoundExt/25"));

        runAuto4 = new SoundPlayList(soundPlayerManager);
        runAuto4.AddData(Resources.Load<AudioClip>("SoundExt/27"));

        // The order of this list is the rotation order PlayAutoSound follows.
        runAutoLists = new List<SoundPlayList>();
        runAutoLists.Add(runAuto2);
        runAutoLists.Add(runAuto3);
        runAutoLists.Add(runAuto4);

        brakeGroup = new BrakeSoundGroup(soundPlayerManager);
    }

    /// <summary>
    /// Loads one clip from Resources at dirPath/file.
    /// </summary>
    private AudioClip LoadAudioClip(string dirPath, string file)
    {
        return Resources.Load<AudioClip>(dirPath + "/" + file);
    }

    /// <summary>
    /// Loads one clip per file name from the same folder, keeping argument order; for example
    /// ("SoundExt", "chime02a", "9") gives a two-clip array.
    /// </summary>
    private AudioClip[] LoadAudioClips(string dirPath, params string[] files)
    {
        AudioClip[] clips = new AudioClip[files.Length];
        for (int i = 0; i < files.Length; ++i)
        {
            clips[i] = Resources.Load<AudioClip>(dirPath + "/" + files[i]);
        }
        return clips;
    }

    /// <summary>
    /// Builds a two-clip announcement: the chime, then the entry of the next-announce set picked by
    /// the current depot index.
    /// </summary>
    private AudioClip[] GetNextAnnounceAuto()
    {
        int idx = goRouteManager.Instance.GetDepotIndex();
        AudioClip[] res = new AudioClip[2];
        res[0] = LoadAudioClip("SoundExt", "chime02a");
        res[1] = nextAnnounceSet10.Get(idx).Clip;
        return res;
    }

    // 開始.
    public virtual void Start()
    {
        // Enters Load at step 0; from here Update runs one handler per frame.
        SetSequenceNo(eSequenceNo.Load, 0);
    }

    // ローカル更新.
    public virtual void Update()
    {
        // アップデートメソッド実行.
        if (_method != null) _method[_sequenceNo]();
    }

    // データロード.
    private void method_Load()
    {
        // Loads rail01_0000 to rail01_0009 and bg03_a000 to bg03_a019 as starting frames;
        // StartTrack later clears and refills the background list.
        for (int i = 0; i < 10; i++)
        {
            string name = "Track/Texture/rail01_" + string.Format("{0:0000}", i);
            _railTexList.Add(Resources.Load(name) as Texture);
        }
        for (int i = 0; i < 20; i++)
        {
            string name = "Track/Texture/bg03_a" + string.Format("{0:000}", i);
            _bgTexList.Add(Resources.Load(name) as Texture);
        }
        SetSequenceNo(eSequenceNo.LoadWait, 0);
    }

    // 準備待ち.
    private void method_LoadWait()
    {
        // Passes straight on to Init in the next frame.
        SetSequenceNo(eSequenceNo.Init, 0);
    }

    // 初期化.
    private void method_Init()
    {
        // Each prefab instantiated below is parented to this object and given the prefab's own
        // name and local position and rotation.
        GameObject obj = (GameObject)Resources.Load("Track/MainCamera");
        _cameraObj = (GameObject)Instantiate(obj);
        _cameraObj.name = obj.name;
        _cameraObj.transform.SetParent(transform);
        _cameraObj.transform.localPosition = obj.transform.localPosition;
        _cameraObj.transform.localRotation = obj.transform.localRotation;
        _cameraCtrl = _cameraObj.AddComponent<goTrackMainCameraCtrl>();
        _camera = _cameraObj.GetComponent<Camera>();
        // Saves the culling mask and clears it so the main camera draws nothing while the capture
        // camera works; method_Capture restores it.
        _cullingMask = _camera.cullingMask;
        _camera.cullingMask = 0;

        // Materials are instantiated copies, so the per-frame texture and float changes later do
        // not alter the shared assets.
        _usedMaterial = Instantiate((Material)Resources.Load("Track/captureMaterial"));
        _bgMaterial = Instantiate((Material)Resources.Load("Track/bgMaterial"));
        _landMaterial = Instantiate((Material)Resources.Load("Track/landMaterial"));
        _stationMaterial = Instantiate((Material)Resources.Load("Station/Material/stationBg00Material"));

        // Only the rail and background materials get the height reduction; the land and station
        // materials keep their defaults.
        _usedMaterial.SetFloat("_HeightReduction", 0.4f);
        _bgMaterial.SetFloat("_HeightReduction", 0.4f);

        // キャプチャ用カメラ.
        obj = (GameObject)Resources.Load("Track/CaptureCamera");
        _captureCameraObj = (GameObject)Instantiate(obj);
        _captureCameraObj.name = obj.name;
        _captureCameraObj.transform.SetParent(transform);
        _captureCameraObj.transform.localPosition = obj.transform.localPosition;
        _captureCameraObj.transform.localRotation = obj.transform.localRotation;
        _captureCamera = _captureCameraObj.GetComponent<Camera>();

        // スポッティング用カメラ.
        obj = (GameObject)Resources.Load("Track/SpotCamera");
        _spotCameraObj = (GameObject)Instantiate(obj);
        _spotCameraObj.name = obj.name;
        _spotCameraObj.transform.SetParent(transform);
        _spotCameraObj.transform.localPosition = obj.transform.localPosition;
        _spotCameraObj.transform.localRotation = obj.transform.localRotation;
        _spotCamera = _spotCameraObj.GetComponent<Camera>();
        // Spot camera stays off until method_Spot or method_Event needs it.
        _spotCameraObj.SetActive(false);

        obj = (GameObject)Resources.Load("Track/H5");
        _trainObj = (GameObject)Instantiate(obj);
        _trainObj.name = obj.name;
        _trainObj.transform.SetParent(transform);
        _trainObj.transform.localPosition = obj.transform.localPosition;
        // Train is turned 180 degrees about y, facing the opposite way to its prefab default
        // rotation.
        _trainObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        _train = _trainObj.GetComponent<goTrain>();
        // Uses a goTrain already on the prefab, otherwise adds one.
        if (_train == null)
        {
            _train = _trainObj.AddComponent<goTrain>();
        }
        // Sets currentSoundGroup so the PlayDtmf methods have a group to forward to.
        ChangeSoundGroup(departureGroup);

        goModelBase modelBase = _trainObj.AddComponent<goModelBase>();
        modelBase.SetSortingLayer("Train");

        // Gear changes reported by the mode controller go directly to the train.
        modeController.AddListenerGearChange(_train.GearChange);

        // Looping sound that method_Event plays for event 2 and stops when an event ends.
        _audioSource = this.gameObject.AddComponent<AudioSource>();
        _audioClip = Resources.Load<AudioClip>("Sound/se21");
        _audioSource.clip = _audioClip;
        _audioSource.time = 0;
        _audioSource.loop = true;

        modeController.Init();

        // Order matters: createBgObj and createRailObj project screen points through the main
        // camera made above and use the materials instantiated above, and createBgObj shows the
        // first frame loaded by method_Load.
        createRouteManager();
        createLight();
        createCanvas();
        createBgObj();
        createRailObj();
        // Track objects start in Capture mode for the frame captures; method_Capture deletes them
        // after the tenth.
        createTrackObjManager(goTrackObjManager.eMode.Capture);

        SetSequenceNo(eSequenceNo.Capture);
    }

    /// <summary>
    /// Adds a directional light child pitched 40 degrees and turned 20 degrees.
    /// </summary>
    private void createLight()
    {
        _lightObj = new GameObject("MainLight");
        _lightObj.transform.SetParent(transform);
        _lightObj.transform.localPosition = Vector3.zero;
        _lightObj.transform.localRotation = Quaternion.Euler(new Vector3(40, 20, 0));
        Light light = _lightObj.AddComponent<Light>();
        light.type = LightType.Directional;
    }

    /// <summary>
    /// Builds the driving indicator on a new object and the spot canvas from its prefab, rendered
    /// through the spot camera.
    /// </summary>
    private void createCanvas()
    {
        _trainCanvasObj = new GameObject();
        _trainCanvasObj.name = "train_Indicator";
        _trainCanvasObj.transform.SetParent(transform);
        _trainCanvasObj.transform.localPosition = Vector3.zero;
        _trainCanvasObj.transform.localRotation = Quaternion.identity;
        _trackIndicator = _trainCanvasObj.AddComponent<goUITrackIndicator>();


        GameObject obj = (GameObject)Resources.Load("Track/spot_Canvas");
        _spotCanvasObj = (GameObject)Instantiate(obj);
        _spotCanvasObj.transform.SetParent(transform);
        _spotCanvasObj.transform.localPosition = Vector3.zero;
        _spotCanvasObj.transform.localRotation = Quaternion.identity;
        _spotIndicator = _spotCanvasObj.AddComponent<goUISpotIndicator>();
        _spotCanvasObj.GetComponent<Canvas>().worldCamera = _spotCamera;
    }

    /// <summary>
    /// Builds two groups of screen-filling meshes: the background from the full-screen corners with
    /// _bgMaterial, and the land band from the upper part of the screen with _landMaterial and
    /// fixed UVs.
    /// </summary>
    private void createBgObj()
    {
        // ポリゴン.
        _bgObj = new GameObject("BgObj_Root");
        _bgObj.transform.SetParent(transform);
        _bgObj.transform.localPosition = Vector3.zero;
        _bgObj.transform.localRotation = Quaternion.identity;
        // Shows the first loaded background frame until Run starts swapping frames.
        _bgMaterial.SetTexture("_MultipleTexture", _bgTexList[0]);

        // ポリゴンの頂点の座標リストを作成
        List<Vector2> worldPoints = createRasterPoints();

        // DelaunayのMeshを作る
        Triangulator delaunay = new Triangulator();
        Mesh mesh = delaunay.CreateInfluencePolygon(worldPoints.ToArray());
        // Splits the triangulation into one thick mesh per triangle, each becoming its own child
        // object.
        List<Mesh> meshList = SubdivisionMesh(mesh, false);

        // cnt is not reset before the land loop, so land objects continue the numbering after the
        // background ones.
        int cnt = 0;
        foreach (Mesh m in meshList)
        {
            GameObject obj = new GameObject("BgObj_" + cnt);
            obj.transform.SetParent(_bgObj.transform);
            obj.AddComponent<MeshFilter>();
            obj.AddComponent<MeshRenderer>();
            obj.GetComponent<MeshFilter>().sharedMesh = m;
            // name here is this component's object name, so every sub-mesh carries the scene
            // object's name.
            obj.GetComponent<MeshFilter>().sharedMesh.name = name;
            obj.GetComponent<MeshRenderer>().material = _bgMaterial;

            goModelBase modelBase = obj.AddComponent<goModelBase>();
            modelBase.SetSortingLayer("BG");

            cnt++;
        }

        // Land pieces get no goModelBase, so no sorting layer is set for them here.
        _landObj = new GameObject("LandObj_Root");
        _landObj.transform.SetParent(transform);
        _landObj.transform.localPosition = Vector3.zero;
        _landObj.transform.localRotation = Quaternion.identity;

        // ポリゴンの頂点の座標リストを作成
        worldPoints = createLandPoints();
        // DelaunayのMeshを作る
        mesh = delaunay.CreateInfluencePolygon(worldPoints.ToArray());
        // fixUV true snaps UVs to 0 or 0.5 in x and 0 or 1 in y instead of scaling them by the
        // screen size.
        meshList = SubdivisionMesh(mesh, true);

        foreach (Mesh m in meshList)
        {
            GameObject obj = new GameObject("LandObj_" + cnt);
            obj.transform.SetParent(_landObj.transform);
            obj.AddComponent<MeshFilter>();
            obj.AddComponent<MeshRenderer>();
            obj.GetComponent<MeshFilter>().sharedMesh = m;
            obj.GetComponent<MeshFilter>().sharedMesh.name = name;
            obj.GetComponent<MeshRenderer>().material = _landMaterial;

            cnt++;
        }
    }

    /// <summary>
    /// Same full-screen mesh build as the background, drawn with _usedMaterial so it shows the
    /// captured rail frames.
    /// </summary>
    private void createRailObj()
    {
        // ポリゴン.
        _railObj = new GameObject("RailObj_Root");
        _railObj.transform.SetParent(transform);
        _railObj.transform.localPosition = Vector3.zero;
        _railObj.transform.localRotation = Quaternion.identity;

        // ポリゴンの頂点の座標リストを作成
        List<Vector2> worldPoints = createRasterPoints();

        // DelaunayのMeshを作る
        Triangulator delaunay = new Triangulator();
        Mesh mesh = delaunay.CreateInfluencePolygon(worldPoints.ToArray());
        List<Mesh> meshList = SubdivisionMesh(mesh, false);

        int cnt = 0;
        foreach (Mesh m in meshList)
        {
            GameObject obj = new GameObject("RailObj_" + cnt);
            obj.transform.SetParent(_railObj.transform);
            obj.AddComponent<MeshFilter>();
            obj.AddComponent<MeshRenderer>();
            obj.GetComponent<MeshFilter>().sharedMesh = m;
            obj.GetComponent<MeshFilter>().sharedMesh.name = name;
            obj.GetComponent<MeshRenderer>().material = _usedMaterial;

            goModelBase modelBase = obj.AddComponent<goModelBase>();
            modelBase.SetSortingLayer("BG");

            cnt++;
        }

        // A goModelBase on the root is kept in _railModel.
        _railModel = _railObj.AddComponent<goModelBase>();
    }

    /// <summary>
    /// Replaces any existing track object manager with a new one in the given mode.
    /// </summary>
    private void createTrackObjManager(goTrackObjManager.eMode mode)
    {
        // 以前のオブジェクトを削除.
        deleteTrackObjManager();

        // Destroy is deferred to the end of the frame, so the old manager object can still exist
        // while this one is created.
        _trackObjManager = new GameObject("TrackObjManager");
        _trackObjManager.transform.SetParent(transform);
        _trackObjManager.transform.localPosition = Vector3.zero;
        _trackObjManager.transform.localRotation = Quaternion.identity;
        _trackManager = _trackObjManager.AddComponent<goTrackObjManager>();
        _trackManager.SetMode(mode);
    }

    /// <summary>
    /// Clears the component reference and destroys the object; Unity's null check then reports
    /// _trackObjManager as null, so later calls skip the Destroy.
    /// </summary>
    private void deleteTrackObjManager()
    {
        if (_trackObjManager != null)
        {
            _trackManager = null;
            Destroy(_trackObjManager);
        }
    }

    /// <summary>
    /// Creates the route manager child and takes the BulletTrain_N700A route data, whose depot list
    /// drives Departures and Brake.
    /// </summary>
    private void createRouteManager()
    {
        _routeManagerObj = new GameObject("RouteManagerObj");
        _routeManagerObj.transform.SetParent(transform);
        _routeManagerObj.transform.localPosition = Vector3.zero;
        _routeManagerObj.transform.localRotation = Quaternion.identity;
        _routeManager = _routeManagerObj.AddComponent<goRouteManager>();
        _routeData = _routeManager.GetRouteData(goRouteManager.eRouteId.BulletTrain_N700A);
    }

    /// <summary>
    /// Replaces the station canvas with Station/stationNN_Canvas for the id; for example id 1 loads
    /// Station/station01_Canvas.
    /// </summary>
    private void createStation(int id)
    {
        if (_bgCanvas != null)
        {
            Destroy(_bgCanvas);
        }
        string name = "Station/station" + string.Format("{0:00}", id) + "_Canvas";
        GameObject obj = (GameObject)Resources.Load(name);
        _bgCanvas = (GameObject)Instantiate(obj);
        _bgCanvas.name = obj.name;
        _bgCanvas.transform.SetParent(transform);
        _bgCanvas.transform.localPosition = Vector3.zero;
        _bgCanvas.transform.localRotation = Quaternion.identity;

        // Only ids 0 and 1 attach an operation component; for other ids _stationOperation is not
        // reassigned here.
        switch (id)
        {
            case 0:
                _stationOperation = _bgCanvas.AddComponent<goStationOperation00>();
                break;
            case 1:
                _stationOperation = _bgCanvas.AddComponent<goStationOperation01>();
                break;
        }

        // The station canvas renders through the main camera.
        Canvas canvas = _bgCanvas.GetComponent<Canvas>();
        canvas.worldCamera = _camera;
    }

    // キャプチャ中.
    private void method_Capture()
    {
        // Captures run one at a time: a new goRenderTextureCapture is added only after OnCaptured
        // has removed the previous one.
        if (_captureCameraObj.GetComponent<goRenderTextureCapture>() == null)
        {
            // Ten frames are captured, matching the modulo 10 used when Run and the curves pick a
            // captured frame.
            if (_capTexList.Count < 10)
            {
                goRenderTextureCapture rtCapture = _captureCameraObj.AddComponent<goRenderTextureCapture>();
                rtCapture.AddResultHandler(this.OnCaptured);
            }
            else
            {
                // キャプチャ用のオブジェクトを削除.
                deleteTrackObjManager();

                // After the tenth frame the capture objects are removed, the main camera mask
                // restored, the loading screen told to end, and the first departure begins.
                _cameraCtrl.SetCameraType(goTrackMainCameraCtrl.eCameraType.StationStart);
                _camera.cullingMask = _cullingMask;
                _captureCameraObj.SetActive(false);
                _spotCanvasObj.SetActive(false);
                LoadSceneManager.Instance.LoadingEndCallback();
                SetSequenceNo(eSequenceNo.Departures);
            }
        }
    }

    // 走行.
    private void method_Run()
    {
        // Run steps: 0 drives, 1 leads into Spot, 2 rebuilds the track after an event fade, 3
        // waits before leaving automatic driving, and 10 leads into Brake.
        switch (_seqStep)
        {
            case 0:
                // Distance stops growing while an automatic announcement plays, so no event or
                // field canvas can trigger during it; the scenery keeps animating.
                updateDrive(!isPlayingAutoSound);
                CheckSound();
                checkEvent();
                checkFieldObj();
                break;

            // Step 1 keeps the scenery moving without adding distance; after the fade it removes
            // the field canvas, disables train light control and enters Spot.
            case 1:
                updateDrive(false);
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    if (_fieldCanvasObj != null)
                    {
                        _fieldEnable = false;
                        Destroy(_fieldCanvasObj);
                    }
                    _train._SetPossibleLightCtrl(false);
                    SetSequenceNo(eSequenceNo.Spot);
                }
                break;

            // Step 2 runs after a fade started by checkEvent: it changes the track for the event,
            // then fades back in.
            case 2:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    if (_fieldCanvasObj != null)
                    {
                        _fieldEnable = false;
                        Destroy(_fieldCanvasObj);
                    }
                    // Event 0 enters the tunnel: background 17 without trees.
                    if (_eventArg == 0)
                    {
                        StartTrack(17);
                        _tunnel = true;
                        _trackManager.DeleteTreeObj();
                    }
                    else if (_eventArg == 5)
                    {
                        // Leaving the tunnel draws a map from the four in mapID; Random.Range with
                        // int bounds excludes the upper bound, so the index is 0 to 3.
                        if (_changeMapId != -1)
                        {
                            _changeMapId = mapID[UnityEngine.Random.Range(0, 4)];
                            StartTrack(_changeMapId);
                            _trackManager.initObj();
                        }
                        PlayAutoSound();
                    }
                    // If StartTrack ran it has already set Run step 0; either way driving resumes
                    // at step 0 behind a 0.5 fade-in.
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    _seqStep = 0;
                }
                break;

            // Step 3 waits 31 frames (pre-increment past 30), then returns control from automatic
            // driving.
            case 3:
                if (++_seqWork > 30)
                {
                    _train.ResetAuto();
                    _seqWork = 0;
                    _seqStep = 0;
                }
                break;

            // Step 10 waits for the fade, removes the field canvas, disables train light control
            // and enters Brake.
            case 10:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    if (_fieldCanvasObj != null)
                    {
                        Destroy(_fieldCanvasObj);
                    }
                    _train._SetPossibleLightCtrl(false);
                    _fieldEnable = false;
                    Destroy(_fieldCanvasObj);
                    SetSequenceNo(eSequenceNo.Brake);
                }
                break;

            default:
                break;
        }

        // The integer part of _bgScroll picks the frames: 13.7 gives captured frame 3 and
        // background frame 13 of 20, or frame 3 of the 10 tunnel frames.
        int bgScroll = ((int)_bgScroll);
        _usedMaterial.SetTexture("_MultipleTexture", _capTexList[bgScroll % 10]);
        _bgMaterial.SetTexture("_MultipleTexture", _bgTexList[bgScroll % _bgTexList.Count]);
    }

    /// <summary>
    /// Creates the field canvas once per zone, after 400 units of distance.
    /// </summary>
    private void checkFieldObj()
    {
        DepotEventData data = _depotData._depotEventDataList[_eventIndex];
        if (!_fieldEnable)
        {
            float appearanceDistance = 400.0f;
            if (_trackScroll > appearanceDistance)
            {
                // stationIdx stays 0 when _changeMapId is not in mapID, as with its initial 0. Map
                // 11 sits at index 2, stationID gives 3, so Field/field03_Canvas loads; 13 loads
                // the same one.
                int stationIdx = 0;
                for (int i = 0; i < mapID.Length; ++i)
                {
                    if (_changeMapId == mapID[i])
                    {
                        stationIdx = stationID[i];
                        break;
                    }
                }
                string name = "Field/field" + string.Format("{0:00}", stationIdx) + "_Canvas";
                GameObject obj = (GameObject)Resources.Load(name);
                // With no such prefab nothing is created and _fieldEnable stays false, so the load
                // is tried again next frame.
                if (obj != null)
                {
                    _fieldCanvasObj = (GameObject)Instantiate(obj);
                    _fieldCanvasObj.transform.SetParent(transform);
                    _fieldCanvasObj.transform.localPosition = Vector3.zero;
                    _fieldCanvasObj.transform.localRotation = Quaternion.identity;
                    _fieldIndicator = _fieldCanvasObj.AddComponent<goUIFieldIndicator>();
                    _fieldEnable = true;
                }
            }
        }
    }

    /// <summary>
    /// Decides when driving leaves Run step 0: inside the tunnel at a fraction of the zone,
    /// otherwise at the zone's end.
    /// </summary>
    private void checkEvent()
    {
        if (_tunnel)
        {
            // The zone is split into _eventNum + 1 parts; the exit is at boundary _eventIndex + 1
            // less a fifth of a part. One event, index 0: 500 / 2 = 250, and 250 - 50 = 200.
            float eventDistance = (_OneZoneDistance / (_eventNum + 1)) * (_eventIndex + 1) - (_OneZoneDistance / (_eventNum + 1)) * 0.2f;
            if (_trackScroll > eventDistance)
            {
                // White fade, then Run step 2 with argument 5 changes to a new map.
                goSingletonBehaviour<goFadeManager>.Instance.FadeWhiteOut(0.5f);
                _tunnel = false;
                _eventArg = 5;
                _seqStep = 2;
            }
        }
        else
        {
            float eventDistance = (_OneZoneDistance / (_eventNum + 1)) * (_eventIndex + 1);
            // Outside the tunnel only the full 500-unit zone length is compared.
            if (_trackScroll > _OneZoneDistance)
            {
                // Takes the event at _eventIndex from the depot's list, which must hold at least
                // _eventIndex + 1 entries.
                DepotEventData data = _depotData._depotEventDataList[_eventIndex];
                _eventId = data._eventId;
                _eventArg = data._eventArg;
                goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.5f);
                _seqStep = 2;
                // Distance restarts for the next zone.
                _trackScroll = 0;
            }
        }
    }

    // 走行処理.
    private void updateDrive(bool scroll = true)
    {
        // Speed fraction from the train drives distance, the passing train, the scroll and the
        // field canvas alike.
        float speed = _train.GetSpeedPer();
        if (scroll)
            _trackScroll += speed;

        // A passing train moves toward negative z at twice the train speed and is removed once its
        // z reaches -50.
        if (_passTrainObj != null)
        {
            Vector3 pos = _passTrainObj.transform.localPosition;
            pos.z -= speed * 2.0f;
            _passTrainObj.transform.localPosition = pos;
            if (pos.z <= -50)
            {
                Destroy(_passTrainObj);
                _passTrainObj = null;
            }
        }

        // Zone progress for the route manager: 250 of 500 gives 0.5; it can exceed 1 for the frame
        // before checkEvent resets the distance.
        float sectionPer = _trackScroll / _OneZoneDistance;
        _routeManager.SetSectionPer(sectionPer);
        _bgScroll += speed;
        if (_bgScroll > 20)
        {
            _bgScroll -= 20;
        }

        if (_fieldEnable)
        {
            _fieldIndicator.Scroll(speed);
        }
    }

    /// <summary>
    /// Announcement state for CheckSound: 0 means the first-departure announcement is pending, 1 a
    /// later-departure one, 2 done; method_Departures sets 0 or 1.
    /// </summary>
    int soundSeq = 0;
    int soundWork = 0;
    /// <summary> アナウンス再生制御 </summary>
    private void CheckSound()
    {
        switch (soundSeq)
        {
            case 0:
                // Post-increment compares the old value, so the announcement starts on the twelfth
                // call of Run step 0 (old value 11).
                if ((soundWork++) > 10)
                {
                    runAuto0.Play();
                    isPlayingAutoSound = true;
                    checkCoroutine = StartCoroutine(CheckAutoSound());
                    soundWork = 0;
                    // State 2 prevents a repeat until the next departure resets it.
                    soundSeq = 2;
                }
                break;

            case 1:
                if ((soundWork++) > 10)
                {
                    runAuto1.Play();
                    isPlayingAutoSound = true;
                    checkCoroutine = StartCoroutine(CheckAutoSound());
                    soundWork = 0;
                    soundSeq = 2;
                }
                break;

            case 2:
                break;
        }
    }

    // 出発.
    private void method_Departures()
    {
        switch (_seqStep)
        {
            // Step 0 builds the departure station view and prepares the train once no fade is
            // running.
            case 0:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _bgObj.SetActive(false);
                    _railObj.SetActive(false);

                    int depotIndex = _routeManager.GetDepotIndex();

                    // Depot 0 gets runAuto0's announcement and every later depot gets runAuto1's.
                    if (depotIndex == 0)
                    {
                        soundSeq = 0;
                    }
                    else
                    {
                        soundSeq = 1;
                    }
                    // The first depot uses the route's start station; later ones use the
                    // stationType of _depotData before it is replaced below, that is, where the
                    // last leg stopped.
                    int stationType = (int)_routeData._startStationType;
                    if (depotIndex != 0 && _depotData != null)
                    {
                        stationType = (int)_depotData.stationType;
                    }

                    // depotIndex must lie within _depotDataList.
                    _depotData = _routeData._depotDataList[depotIndex];

                    goSingletonBehaviour<goPlayerData>.Instance.SetTimeZone((int)_depotData._timeZone);
                    setupDepot(_depotData);
                    createStation(stationType);
                    _stationOperation.SetOut();
                    _trackIndicator.ChangeMode(goUITrackIndicator.eMode.Departures);
                    _trackIndicator.SetHomeStname(_depotData._destination);

                    _stationMaterial.SetTexture("_MultipleTexture", Resources.Load("Station/Texture/station00_bg01") as Texture);

                    // Train sits slightly lowered at the platform origin while the station is
                    // shown.
                    _trainObj.transform.localPosition = new Vector3(0.0f, -0.04f, 0.0f);
                    _bgCanvas.SetActive(true);

                    // Speed 0 in auto mode while at the station; step 1 sets speed 40.
                    _train.SetActualSpeed(40);
                    _train.SetSpeed(0);
                    _train.SetAuto();

                    ChangeSoundGroup(departureGroup);
                    _train.SetNeutral();
                    _train.SetHomeGearSounds();

                    _seqStep++;
                }
                break;

            // Step 1 switches to the track view and starts the leg; StartTrack sets Run step 0
            // inside this case, and the remaining lines still run this frame.
            case 1:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _trainObj.transform.localPosition = Vector3.zero;
                    _bgCanvas.SetActive(false);
                    _bgObj.SetActive(true);
                    _railObj.SetActive(true);
                    StartTrack(_depotData._mapId);
                    // Event and distance counters restart for the new leg.
                    _eventIndex = 0;
                    _routeManager.SetSectionPer(0);
                    _trackScroll = 0;
                    _cameraCtrl.SetCameraType(goTrackMainCameraCtrl.eCameraType.Track);

                    _train.SetActualSpeed(_depotData.actualSpeed);
                    _train.SetSpeed(40);
                    ChangeSoundGroup(runGroup);
                    _trackIndicator.ChangeMode(goUITrackIndicator.eMode.Driver);
                    _trackIndicator.SetStname(_depotData._destination);
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    // A fresh manager in Neutral mode replaces the one deleted after capture or at
                    // the last brake.
                    createTrackObjManager(goTrackObjManager.eMode.Neutral);
                }
                break;

            default:
                break;
        }

        // Runs every frame of this sequence, outside the steps: gear ratio 0 shows the Accel info,
        // any other ratio the Departures info.
        if(_train.GetGearRatio() == 0)
        {
            _trackIndicator.SetInfoType(goUITrackIndicator.eInfoType.Accel);
        }
        else
        {
            _trackIndicator.SetInfoType(goUITrackIndicator.eInfoType.Departures);
        }
    }

    // 停止.
    private void method_Brake()
    {
        switch (_seqStep)
        {
            // Step 0 replaces the track view with the arrival station view, the train 10 units
            // back and the stop gauge at 0.
            case 0:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    deleteTrackObjManager();
                    _bgObj.SetActive(false);
                    _railObj.SetActive(false);
                    // Falls back to station 0 when no depot data has been set.
                    if (_depotData != null)
                    {
                        createStation((int)_depotData.stationType);
                    }
                    else
                    {
                        createStation(0);
                    }
                    _stationOperation.SetIn();
                    _cameraCtrl.SetCameraType(goTrackMainCameraCtrl.eCameraType.StationStart);

                    _trainObj.transform.localPosition = new Vector3(0.0f, -0.04f, -10.0f);
                    _trackIndicator.ChangeMode(goUITrackIndicator.eMode.Brake);
                    _trackIndicator.SetStopRate(0.0f);

                    _train.SetSpeed(40);
                    _train.SetActualSpeed(40);
                    _train.SetAuto();

                    ChangeSoundGroup(brakeGroup);

                    _bgCanvas.SetActive(true);
                    _stopRate = 0.0f;
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    _seqStep++;
                }
                break;

            // Step 1 waits for the fade-in to finish.
            case 1:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _seqStep++;
                }
                break;

            // Step 2 moves the train forward until its Mesh Object is at or left of 75% of the
            // camera's viewport width; the train prefab must contain an object of that name.
            case 2:
                {
                    float speed = _train.GetSpeedPer();

                    Vector3 pos = _trainObj.transform.localPosition;
                    pos.z += speed;
                    _trainObj.transform.localPosition = pos;

                    GameObject bodyObj = _trainObj.FindDeep("Mesh Object", false);
                    Vector3 viewPos = _camera.WorldToViewportPoint(bodyObj.transform.position);
                    if (viewPos.x <= 0.75f)
                    {
                        _seqStep++;
                    }
                }
                break;

            // Step 3: the camera follows 7.5 ahead of the train in z while the gauge grows by
            // speed times 0.01 per frame.
            case 3:
                {
                    float speed = _train.GetSpeedPer();

                    Vector3 pos = _trainObj.transform.localPosition;
                    pos.z += speed;
                    _trainObj.transform.localPosition = pos;

                    Vector3 camPos = _camera.transform.position;
                    camPos.z = pos.z + 7.5f;
                    _camera.transform.position = camPos;

                    _stationOperation.Scroll(speed * 0.05f);

                    _stopRate += speed * 0.01f;
                    _trackIndicator.SetStopRate(_stopRate);

                    // Past 0.8 the stop is judged Over regardless of the gear.
                    if (_stopRate > 0.8f)
                    {
                        _stopState = eStopState.Over;
                        _seqStep++;
                        _train.PlayBrakeSe();
                    }
                    else if (_stopRate > 0.625f)
                    {
                        // Between 0.625 and 0.8 the judgement waits for gear ratio 0, then sorts
                        // the gauge: below 0.635 Shortage, above 0.79 Over, otherwise Exactly; 0.7
                        // gives Exactly.
                        if (_train.GetGearRatio() == 0)
                        {
                            if (_stopRate < 0.635f)
                            {
                                _stopState = eStopState.Shortage;
                            }
                            else if (_stopRate > 0.79f)
                            {
                                _stopState = eStopState.Over;
                            }
                            else
                            {
                                _stopState = eStopState.Exactly;
                            }
                            _seqStep++;
                            _train.PlayBrakeSe();
                        }
                    }
                }
                break;

            // Step 4 moves the train at half speed, yet the gauge still grows by full speed times
            // 0.01.
            case 4:
                {
                    float speed = _train.GetSpeedPer();

                    Vector3 pos = _trainObj.transform.localPosition;
                    pos.z += speed * 0.5f;
                    _trainObj.transform.localPosition = pos;

                    Vector3 camPos = _camera.transform.position;
                    camPos.z = pos.z + 7.5f;
                    _camera.transform.position = camPos;

                    _stationOperation.Scroll(speed * 0.05f);

                    _stopRate += speed * 0.01f;
                    _trackIndicator.SetStopRate(_stopRate);

                    // A Shortage ends this step at once; the other states wait until the gauge
                    // passes 0.8.
                    if (_stopRate > 0.8f || _stopState == eStopState.Shortage)
                    {
                        // End offsets 2, 4 and 6 in z and the differences to 0.9, 0.95 and 1.0
                        // follow each state's gauge cap in step 5.
                        _stopStartPos = _train.transform.localPosition;
                        _stopEndPos = _stopStartPos;

                        switch (_stopState)
                        {
                            case eStopState.Shortage:
                                _stopDiff = 0.9f - _stopRate;
                                _stopEndPos.z += (2 * 1.0f);
                                break;
                            case eStopState.Exactly:
                                _stopDiff = 0.95f - _stopRate;
                                _stopEndPos.z += (4 * 1.0f);
                                break;
                            case eStopState.Over:
                                _stopDiff = 1.0f - _stopRate;
                                _stopEndPos.z += (6 * 1.0f);
                                break;
                        }
                        _seqStep++;
                    }
                }
                break;

            // Step 5 brakes by a per-frame amount from the state; from speed 40, Shortage
            // (160/360, about 0.444) stops in 90 frames, Exactly (0.4) in 100, Over (1/3) in 120.
            case 5:
                {
                    float speed = _train.GetSpeed();
                    if (_stopState == eStopState.Shortage)
                    {
                        // The cap is applied before this frame's increment; the step ends on a
                        // frame whose increment is at most 0, so the gauge finishes no higher than
                        // the cap.
                        speed -= 160.0f / 360.0f;
                        if (_stopRate > 0.9f)
                        {
                            _stopRate = 0.9f;
                        }
                    }
                    else if (_stopState == eStopState.Exactly)
                    {
                        speed -= 144.0f / 360.0f;
                        if (_stopRate > 0.95f)
                        {
                            _stopRate = 0.95f;
                        }
                    }
                    else if (_stopState == eStopState.Over)
                    {
                        speed -= 120.0f / 360.0f;
                        if (_stopRate > 1.0f)
                        {
                            _stopRate = 1.0f;
                        }
                    }
                    // Speed is clamped at 0 before it is written back.
                    if (speed < 0)
                    {
                        speed = 0.0f;
                    }
                    _train.SetSpeed(speed);

                    // Movement uses the train's speed fraction rather than the raw speed just set;
                    // the step ends when that fraction reaches 0.
                    speed = _train.GetSpeedPer();

                    Vector3 pos = _train.transform.localPosition;
                    pos.z += speed;
                    _train.transform.localPosition = pos;

                    _stationOperation.Scroll(speed * 0.05f);

                    // The camera stops following once speed falls to 10, 15 or 20 for Shortage,
                    // Exactly or Over, so the train rolls on within the frame.
                    bool isCamMove = false;
                    if (_stopState == eStopState.Shortage)
                    {
                        if (_train.GetSpeed() > 10.0f)
                        {
                            isCamMove = true;
                        }
                    }
                    else if (_stopState == eStopState.Exactly)
                    {
                        if (_train.GetSpeed() > 15.0f)
                        {
                            isCamMove = true;
                        }
                    }
                    else if (_stopState == eStopState.Over)
                    {
                        if (_train.GetSpeed() > 20.0f)
                        {
                            isCamMove = true;
                        }
                    }
                    if (isCamMove)
                    {
                        Vector3 camPos = _camera.transform.position;
                        camPos.z = pos.z + 7.5f;
                        _camera.transform.position = camPos;
                    }

                    _stopRate += speed * 0.01f;
                    _trackIndicator.SetStopRate(_stopRate);

                    if (speed <= 0)
                    {
                        _seqStep++;
                    }
                }
                break;

            // Step 6: at the last depot go to Goal; otherwise wait 32 frames (post-increment past
            // 30) and show Hyouka00 for Exactly or Hyouka02 for any other stop.
            case 6:
                if (_routeData.IsLastDepotData(_routeManager.GetDepotIndex()))
                {
                    _seqStep = 0;
                    SetSequenceNo(eSequenceNo.Goal);
                }
                else
                {
                    if (_seqWork++ > 30)
                    {
                        if (_stopState == eStopState.Exactly)
                        {
                            _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Hyouka00);
                        }
                        else
                        {
                            _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Hyouka02);
                        }
                        _seqWork = 0;
                        _seqStep++;
                    }
                }
                break;

            // Step 7 waits for the message to finish, then 32 more frames, then clears it and
            // fades out.
            case 7:
                if (_trackIndicator.IsMsgEnd())
                {
                    if (_seqWork++ > 30)
                    {
                        _trackIndicator.ResetMsg();
                        goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.5f);
                        _seqWork = 0;
                        _seqStep++;
                    }
                }
                break;

            // Step 8 restores the track view and loops back to Departures for the next leg.
            case 8:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _train.ResetAuto();
                    _bgCanvas.SetActive(false);
                    _bgObj.SetActive(true);
                    _railObj.SetActive(true);
                    _trainObj.transform.localPosition = Vector3.zero;
                    _cameraCtrl.SetCameraType(goTrackMainCameraCtrl.eCameraType.StationStart);
                    SetSequenceNo(eSequenceNo.Departures);
                }
                break;

            default:
                break;
        }
    }

    // 終着.
    private void method_Goal()
    {
        switch (_seqStep)
        {
            case 0:
                _stationOperation.StartPeopleAnimation();
                // Particle camera and goal canvas prefabs are instantiated at the scene root with
                // no parent.
                GameObject obj = (GameObject)Resources.Load("Prefabs/ParticleCamera");
                obj = (GameObject)Instantiate(obj);
                obj = (GameObject)Resources.Load("Prefabs/GoalCanvas");
                obj = (GameObject)Instantiate(obj);
                _seqStep++;
                _seqWork = 0;
                break;

            case 1:
                // Holds the goal view for 302 frames (post-increment past 300) before fading out.
                if (_seqWork++ > 300)
                {
                    _seqWork = 0;
                    _seqStep++;
                    goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.5f);
                }
                break;

            case 2:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _seqStep++;
                    // Loads the menu scene; step 3 has no case, so this handler does nothing more
                    // afterwards.
                    Application.LoadLevel(Scenes.Menu);
                }
                break;
        }
    }

    // スポット.
    private void method_Spot()
    {
        switch (_seqStep)
        {
            // Step 0 hides the track view, shows the spot canvas and camera, and places the train
            // lowered and at double scale.
            case 0:
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _bgObj.SetActive(false);
                    _railObj.SetActive(false);
                    _trainCanvasObj.SetActive(false);
                    _cameraObj.SetActive(false);
                    _spotCanvasObj.SetActive(true);
                    _spotCameraObj.SetActive(true);
                    // _eventArg is cast to the spot enum, so its value must be a valid eSpot.
                    _spotIndicator.ChangeSpot((goUISpotIndicator.eSpot)_eventArg);
                    _trainObj.transform.localPosition = new Vector3(0, -0.2f, 0);
                    _trainObj.transform.localScale = new Vector3(2, 2, 2);
                    _train.SetAuto();
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    _seqStep++;
                }
                break;

            case 1:
				updateSpot();
                // At 0.3 per frame from z 0, z passes 55 on frame 184.
                if (_trainObj.transform.localPosition.z > 55)
                {
                    goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.5f);
                    _seqStep++;
                }
                break;

            // The train keeps moving during the fade-out; afterwards everything step 0 changed is
            // undone and driving resumes in Run.
            case 2:
				updateSpot();
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _spotCanvasObj.SetActive(false);
                    _spotCameraObj.SetActive(false);
                    _bgObj.SetActive(true);
                    _railObj.SetActive(true);
                    _trainCanvasObj.SetActive(true);
                    _cameraObj.SetActive(true);
                    _trainObj.transform.localPosition = Vector3.zero;
                    _trainObj.transform.localScale = Vector3.one;
                    _train._SetPossibleLightCtrl(true);
                    _train.ResetAuto();
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    SetSequenceNo(eSequenceNo.Run);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Moves the train 0.3 in z each frame and scrolls the spot picture by 0.3 times 0.7272.
    /// </summary>
    private void updateSpot()
    {
        float trainSpeed = 0.3f;
        Vector3 pos = _trainObj.transform.localPosition;
        pos.z += trainSpeed;
        _trainObj.transform.localPosition = pos;
        _spotIndicator.Scroll(trainSpeed * 0.7272f);
    }

    // イベント.
    private void method_Event()
    {
        switch (_seqStep)
        {
            case 0:
                // Step 0 hides the track view and builds the event canvas for the current
                // argument, rendered by the spot camera.
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    _bgObj.SetActive(false);
                    _railObj.SetActive(false);
                    _trainCanvasObj.SetActive(false);
                    _cameraObj.SetActive(false);

                    string name;
                    // Canvas name uses the argument plus one, so 2 gives Event/event03_Canvas;
                    // argument 5 uses event01 instead.
                    if (_eventArg != 5)
                        name = "Event/event" + string.Format("{0:00}", (_eventArg + 1)) + "_Canvas";
                    else
                        name = "Event/event" + string.Format("{0:00}", 1) + "_Canvas";
                    GameObject obj = (GameObject)Resources.Load(name);
                    _eventCanvasObj = (GameObject)Instantiate(obj);
                    _eventCanvasObj.transform.SetParent(transform);
                    _eventCanvasObj.transform.localPosition = Vector3.zero;
                    _eventCanvasObj.transform.localRotation = Quaternion.identity;
                    _eventCanvasObj.GetComponent<Canvas>().worldCamera = _spotCamera;
                    _eventIndicator = _eventCanvasObj.AddComponent<goUIEventIndicator>();
                    _spotCameraObj.SetActive(true);
                    _trainObj.transform.localPosition = new Vector3(0, -0.2f, 0);
                    _trainObj.transform.localScale = new Vector3(2, 2, 2);
                    _train.SetAuto();

                    // Event 0 outside the tunnel mirrors two images: moved to x -96 and 42 and
                    // turned 180 degrees about y.
                    if (_eventArg == 0 && !_tunnel)
                    {
                        GameObject child = _eventCanvasObj.FindDeep("event00_image", false);
                        Vector3 pos = child.transform.localPosition;
                        pos.x = -96;
                        child.transform.localPosition = pos;
                        child.transform.eulerAngles = new Vector3(0, 180, 0);
                        child = _eventCanvasObj.FindDeep("event01_image", false);
                        pos = child.transform.localPosition;
                        pos.x = 42;
                        child.transform.localPosition = pos;
                        child.transform.eulerAngles = new Vector3(0, 180, 0);
                    }
                    // Event 2 plays the looping se21 sound, which step 2 stops.
                    if (_eventArg == 2)
                    {
                        _audioSource.Play();
                    }

                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    _seqStep++;
                }
                break;

            case 1:
				updateEvent();
                // At 0.5 per frame from z 0, z passes 55 on frame 111.
                if (_trainObj.transform.localPosition.z > 55)
                {
                    goSingletonBehaviour<goFadeManager>.Instance.FadeOut(0.5f);
                    _seqStep++;
                }
                break;

            case 2:
				updateEvent();
                if (!goSingletonBehaviour<goFadeManager>.Instance.IsFading())
                {
                    // The event view is taken down and the track view put back, as after a spot.
                    Destroy(_eventCanvasObj);
                    _audioSource.Stop();
                    _spotCameraObj.SetActive(false);
                    _bgObj.SetActive(true);
                    _railObj.SetActive(true);
                    _trainCanvasObj.SetActive(true);
                    _cameraObj.SetActive(true);
                    _trainObj.transform.localPosition = Vector3.zero;
                    _trainObj.transform.localScale = Vector3.one;
                    _train.ResetAuto();
                    // Same track change as Run step 2, except argument 5 reuses _changeMapId
                    // instead of drawing a new map.
                    if (_eventArg == 0)
                    {
                        StartTrack(17);
                        _tunnel = true;
                        _trackManager.DeleteTreeObj();
                    }
                    else if (_eventArg == 5)
                    {
                        if (_changeMapId != -1)
                        {
                            StartTrack(_changeMapId);
                            _trackManager.initObj();
                        }
                        PlayAutoSound();
                    }
                    goSingletonBehaviour<goFadeManager>.Instance.FadeIn(0.5f);
                    // Sets Run again after any StartTrack call, leaving step 0.
                    SetSequenceNo(eSequenceNo.Run);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Moves the train 0.5 in z each frame; unlike updateSpot it scrolls no indicator.
    /// </summary>
    private void updateEvent()
    {
        float trainSpeed = 0.5f;
        Vector3 pos = _trainObj.transform.localPosition;
        pos.z += trainSpeed;
        _trainObj.transform.localPosition = pos;
    }

    // 左カーブ処理.
    private void method_LeftCurve()
    {
        // Speed fraction drives both the curve ramp and the background scroll; _trackScroll does
        // not advance during a curve.
        float trainSpeed = _train.GetSpeedPer();
        switch (_seqStep)
        {
            // Step 0 shows the curve message once and moves on.
            case 0:
                _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Curve);
                _seqStep++;
                break;

            case 1:
                // The ramp grows with speed: at a speed fraction of 1 it reaches 2 after 54 frames
                // (2 / 0.03703889 is about 54.0).
                _addingMagnification += trainSpeed * 0.03703889f;
                if (_addingMagnification >= 2.0f)
                {
                    _addingMagnification = 2.0f;
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            case 2:
                // Step 2 holds the curve for up to 181 frames; slowing down sooner earns the
                // Hyouka01 message. Both paths put the train in auto mode at slow speed.
                if (++_seqWork > 180)
                {
                    _seqWork = 0;
                    _seqStep++;
                    _train.SetAuto();
                    _train.SetSlowActualSpeed();
                    _trackIndicator.ResetMsg();
                }
                else if (_train.IsSlow())
                {
                    _train.SetAuto();
                    _train.SetSlowActualSpeed();
                    _trackIndicator.ResetMsg();
                    _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Hyouka01);
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            // Step 3 waits 61 frames.
            case 3:
                if (++_seqWork > 60)
                {
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            case 4:
                // Step 4 ramps back at the same speed-based rate, then restores the depot's speed,
                // plays the next automatic sound and returns to Run.
                _addingMagnification -= trainSpeed * 0.03703889f;
                if (_addingMagnification <= 0)
                {
                    _addingMagnification = 0.0f;
                    _trackIndicator.ResetMsg();
                    _train.ResetAuto();
                    _train.SetActualSpeed(_depotData.actualSpeed);
                    PlayAutoSound();
                    SetSequenceNo(eSequenceNo.Run);
                }
                break;
        }

        // Scroll and frame selection repeat what updateDrive and Run do, since Run is not
        // executing during a curve.
        _bgScroll += trainSpeed;
        if (_bgScroll > 20)
        {
            _bgScroll -= 20;
        }
        int bgScroll = ((int)_bgScroll);
        _usedMaterial.SetTexture("_MultipleTexture", _capTexList[bgScroll % 10]);
        _bgMaterial.SetTexture("_MultipleTexture", _bgTexList[bgScroll % _bgTexList.Count]);
        _usedMaterial.SetFloat("_AddingMagnification", _addingMagnification);
        // For backgrounds 1 and 2, whose background object StartTrack shifts and widens, the
        // background curve is scaled to 0.75.
        if (goSingletonBehaviour<goPlayerData>.Instance.GetBgNo() == 1 || goSingletonBehaviour<goPlayerData>.Instance.GetBgNo() == 2)
        {
            _bgMaterial.SetFloat("_AddingMagnification", _addingMagnification * 0.75f);
        }
        else
        {
            _bgMaterial.SetFloat("_AddingMagnification", _addingMagnification);
        }
    }

    // 右カーブ処理.
    private void method_RightCurve()
    {
        // Same steps as method_LeftCurve, ramping toward -2.
        float trainSpeed = _train.GetSpeedPer();
        switch (_seqStep)
        {
            case 0:
                _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Curve);
                _seqStep++;
                break;

            case 1:
                // Fixed step of 0.06667 per frame regardless of speed, so -2 is reached in about
                // 30 frames.
                _addingMagnification -= 0.06667f;
                if (_addingMagnification <= -2.0f)
                {
                    _addingMagnification = -2.0f;
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            case 2:
                if (++_seqWork > 180)
                {
                    _seqWork = 0;
                    _seqStep++;
                    _train.SetAuto();
                    _train.SetSlowActualSpeed();
                    _trackIndicator.ResetMsg();
                }
                else if (_train.IsSlow())
                {
                    _train.SetAuto();
                    _train.SetSlowActualSpeed();
                    _trackIndicator.ResetMsg();
                    _trackIndicator.SetMsgNo(goUITrackIndicator.eMsgId.Hyouka01);
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            case 3:
                if (++_seqWork > 60)
                {
                    _seqWork = 0;
                    _seqStep++;
                }
                break;

            case 4:
                // Returns to 0 at the same fixed rate before restoring speed and resuming Run.
                _addingMagnification += 0.06667f;
                if (_addingMagnification >= 0)
                {
                    _addingMagnification = 0.0f;
                    _trackIndicator.ResetMsg();
                    _train.ResetAuto();
                    _train.SetActualSpeed(_depotData.actualSpeed);
                    PlayAutoSound();
                    SetSequenceNo(eSequenceNo.Run);
                }
                break;
        }

        _bgScroll += trainSpeed;
        if (_bgScroll > 20)
        {
            _bgScroll -= 20;
        }
        int bgScroll = ((int)_bgScroll);
        _usedMaterial.SetTexture("_MultipleTexture", _capTexList[bgScroll % 10]);
        _bgMaterial.SetTexture("_MultipleTexture", _bgTexList[bgScroll % _bgTexList.Count]);
        _usedMaterial.SetFloat("_AddingMagnification", _addingMagnification);
        if (goSingletonBehaviour<goPlayerData>.Instance.GetBgNo() == 1 || goSingletonBehaviour<goPlayerData>.Instance.GetBgNo() == 2)
        {
            _bgMaterial.SetFloat("_AddingMagnification", _addingMagnification * 0.75f);
        }
        else
        {
            _bgMaterial.SetFloat("_AddingMagnification", _addingMagnification);
        }
    }

    /// <summary>
    /// True from the start of an automatic sound until CheckAutoSound sees the announcement end or
    /// StopAutoSound clears it; Run step 0 adds no distance while it is true.
    /// </summary>
    bool isPlayingAutoSound = false;
    /// <summary>
    /// Running CheckAutoSound, kept so StopAutoSound can stop it.
    /// </summary>
    Coroutine checkCoroutine;
    SoundPlayList stopDtmf2;
    SoundPlayList stopDtmf3;
    SoundPlayList stopDtmf7;
    SoundPlayList stopDtmf8;
    SoundGroup departureGroup;

    SoundPlayList runAuto0;
    SoundPlayList runAuto1;
    SoundPlayList runAuto2;
    SoundPlayList runAuto3;
    SoundPlayList runAuto4;
    List<SoundPlayList> runAutoLists;
    /// <summary>
    /// Next entry of runAutoLists to play, wrapped back to 0 after the last.
    /// </summary>
    int runAutoListsIndex;

    SoundPlayList runDtmf2;
    SoundPlayList runDtmf3;
    SoundPlayList runDtmf7;
    SoundPlayList runDtmf8;
    SoundPlayList runDtmfSP;
    SoundGroup runGroup;
    SoundGroup brakeGroup;
    /// <summary>
    /// Group the PlayDtmf methods forward to; ChangeSoundGroup stops the old group when it changes.
    /// </summary>
    SoundGroup currentSoundGroup;
    DialogComponent popup;

    IRModeSoundSet nextAnnounceSet10;

    IRModeSoundManager soundPlayerManager;

    MortormanModeController modeController;

    /// <summary>
    /// Does nothing while the sound manager reports an announcement playing.
    /// </summary>
    private void PlayAutoSound()
    {
        if (!soundPlayerManager.IsPlayingAnnounce())
        {
            // If the next depot is the last, the run group's next-stop announcement plays;
            // otherwise the lists rotate runAuto2, runAuto3, runAuto4, then runAuto2 again.
            int nextIndex = goRouteManager.Instance.GetDepotIndex() + 1;
            isPlayingAutoSound = true;
            if (_routeData.IsLastDepotData(nextIndex))
            {
                // runGroup is created as a RunSoundGroup in Awake, so the cast holds.
                RunSoundGroup group = (RunSoundGroup)runGroup;
                group.PlayNextAnnounce();
            }
            else
            {
                runAutoLists[runAutoListsIndex].Play();
                ++runAutoListsIndex;
                if (runAutoListsIndex == runAutoLists.Count) runAutoListsIndex = 0;
            }
            // Starts polling so the flag clears when the announcement ends.
            checkCoroutine = StartCoroutine(CheckAutoSound());
        }
    }

    /// <summary>
    /// Polls once per frame until the sound manager reports no announcement, then clears the flag
    /// and its own stored reference.
    /// </summary>
    private IEnumerator CheckAutoSound()
    {
        while (soundPlayerManager.IsPlayingAnnounce())
        {
            yield return null;
        }
        isPlayingAutoSound = false;
        checkCoroutine = null;
    }

    /// <summary>
    /// Clears the flag and stops the polling coroutine; no sound is stopped here.
    /// </summary>
    private void StopAutoSound()
    {
        if (isPlayingAutoSound)
        {
            isPlayingAutoSound = false;
            // checkCoroutine is set whenever the flag is set, both in CheckSound and
            // PlayAutoSound.
            StopCoroutine(checkCoroutine);
            checkCoroutine = null;
        }
    }

    // 終了.
    private void method_Term()
    {
    }

    /// <summary>
    /// Loads the frames and far texture for background number bgNo, tints the rail material,
    /// positions the background object and enters Run at step 0.
    /// </summary>
    private void StartTrack(int bgNo)
    {
        Debug.Log("bgNo : " + bgNo);
        // Old frames go first; the list then holds 10 frames for the tunnel (17) and 20 for any
        // other number, and Run's modulo follows that count.
        _bgTexList.Clear();
        string name;
        for (int i = 0; i < ((bgNo == 17) ? 10 : 20); i++)
        {
            // Name is bg plus two digits, a suffix from the group, then three digits: bgNo 6 frame
            // 3 gives Track/Texture/Bg/bg06_a003. A number in no case gets no suffix and leaves
            // the tint unchanged.
            name = "Track/Texture/Bg/bg" + string.Format("{0:00}", bgNo);
            switch (bgNo)
            {
                // Groups tint the rail material white, 0.75 grey or 0.5 grey; 17 uses _a frames
                // with the 0.5 tint.
                case 1:case 3:case 6:case 9:case 11:case 13:case 15:
                    name += "_a";
                    _usedMaterial.SetColor("_MultipleBaseColor", Color.white);
                    break;
                case 4:case 7:case 10:case 14:
                    name += "_b";
                    _usedMaterial.SetColor("_MultipleBaseColor", new Color(0.75f,0.75f,0.75f));
                    break;
                case 2:case 5:case 8:case 12:case 16:
                    name += "_c";
                    _usedMaterial.SetColor("_MultipleBaseColor", new Color(0.5f, 0.5f, 0.5f));
                    break;
                case 17:
                    name += "_a";
                    _usedMaterial.SetColor("_MultipleBaseColor", new Color(0.5f, 0.5f, 0.5f));
                    break;
            }
            name += string.Format("{0:000}", i);
            _bgTexList.Add(Resources.Load(name) as Texture);
        }
        // Far texture for the land band, such as bg06_far00 for bgNo 6.
        name = "Track/Texture/Bg/bg" + string.Format("{0:00}", bgNo) + "_far00";
        Texture texture = Resources.Load(name) as Texture;
        _landMaterial.SetTexture("_MultipleTexture", texture);

        // Backgrounds 1 and 2 move the background object to (3.2, 0.2, 0) and stretch it 1.7 times
        // in x; all others reset it.
        if (bgNo == 1 || bgNo == 2)
        {
            _bgObj.transform.localPosition = new Vector3(3.2f, 0.2f, 0);
            _bgObj.transform.localScale = new Vector3(1.7f, 1.0f, 1.0f);
        }
        else
        {
            _bgObj.transform.localPosition = Vector3.zero;
            _bgObj.transform.localScale = Vector3.one;
        }

        // Stored in player data, where the curve handlers read it back.
        goSingletonBehaviour<goPlayerData>.Instance.SetBgNo(bgNo);
        _train._SetPossibleLightCtrl(true);
        _train.SetRunGearSounds();
        // The change takes effect for the next Update; code after the call in the calling handler
        // still runs.
        SetSequenceNo(eSequenceNo.Run);
    }

    /// <summary>
    /// Stores the leg's data and resets the event counters; _eventNum becomes the number of entries
    /// in its event list.
    /// </summary>
    private void setupDepot(DepotData data)
    {
        _depotData = data;
        _eventNum = _depotData._depotEventDataList.Count;
        _eventIndex = 0;        
    }

    // レンダーテクスチャキャプチャ処理完了.
    public void OnCaptured()
    {
        // Callback from goRenderTextureCapture: stores its texture named CapTex_NN, the first as
        // CapTex_00, and removes the component so method_Capture adds the next.
        goRenderTextureCapture renderTextureCapture = _captureCameraObj.GetComponent<goRenderTextureCapture>();
        Texture2D texture = renderTextureCapture.GetTexture();
        texture.name = "CapTex_" + string.Format("{0:00}", _capTexList.Count);
        _capTexList.Add(texture);
        Destroy(renderTextureCapture);

        // Shifts the track objects 2.29 back in z between captures, so the ten frames record
        // successive positions.
        Vector3 pos = new Vector3(0, 0, -2.29f);
        _trackManager.AddPos(pos);
    }

    //-------------------------------------------------------------
    /// <summary>
    /// ポリゴンの頂点のリストを作成する。
    /// </summary>
    private List<Vector2> createRasterPoints()
    {
        // Four screen corners in pixels, giving meshes that fill the screen.
        var points = new List<Vector2>();
        points.Add(new Vector2(0, 0));
        points.Add(new Vector2(Screen.width, 0));
        points.Add(new Vector2(0, Screen.height));
        points.Add(new Vector2(Screen.width, Screen.height));

        return points;
    }

    /// <summary>
    /// ポリゴンの頂点のリストを作成する。
    /// </summary>
    private List<Vector2> createLandPoints()
    {
        var points = new List<Vector2>();
        // Corners of the band from 65% of the screen height to the top, as screen y grows upward.
        points.Add(new Vector2(0, Screen.height * 0.65f));
        points.Add(new Vector2(Screen.width, Screen.height * 0.65f));
        points.Add(new Vector2(0, Screen.height));
        points.Add(new Vector2(Screen.width, Screen.height));

        return points;
    }

    /// <summary>
    /// Turns each triangle of mesh into its own mesh through getTriangleMesh, passing positions and
    /// UVs by index; n triangles give n meshes.
    /// </summary>
    private List<Mesh> SubdivisionMesh(Mesh mesh, bool fixUV = false)
    {
        List<Mesh> meshList = new List<Mesh>();

        int anchor = 0;
        int num = mesh.triangles.Length / 3;
        for (int i = 0; i < num; ++i)
        {
            // The triangles array lists vertex indices in threes; each triangle i uses entries 3i,
            // 3i+1 and 3i+2.
            Vector3 p1 = mesh.vertices[mesh.triangles[i * 3]];
            Vector3 p2 = mesh.vertices[mesh.triangles[i * 3 + 1]];
            Vector3 p3 = mesh.vertices[mesh.triangles[i * 3 + 2]];
            Vector2 uv1 = mesh.uv[mesh.triangles[i * 3]];
            Vector2 uv2 = mesh.uv[mesh.triangles[i * 3 + 1]];
            Vector2 uv3 = mesh.uv[mesh.triangles[i * 3 + 2]];
            string name = "SubdivisionMesh_" + anchor;
            meshList.Add(getTriangleMesh(name, p1, p2, p3, uv1, uv2, uv3, fixUV));
            ++anchor;
        }
        return meshList;
    }

    /// <summary>
    /// Builds a closed prism from one screen triangle: the triangle is projected at depths 10 and
    /// 10.1 from the main camera and its edges are joined by side faces.
    /// </summary>
    private Mesh getTriangleMesh(string name, Vector3 p1, Vector3 p2, Vector3 p3,
                                Vector2 uv1, Vector2 uv2, Vector2 uv3, bool fixUV = false)
    {
        float minDepth = 10.0f;
        float maxDepth = 10.1f;

        Vector3[] points = new Vector3[6];
        // Each vertex's x and z serve as screen x and y, so the triangulated mesh carries its 2D
        // points in x and z.
        points[0] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p1.x, p1.z, minDepth));
        points[1] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p2.x, p2.z, minDepth));
        points[2] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p3.x, p3.z, minDepth));
        points[3] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p1.x, p1.z, maxDepth));
        points[4] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p2.x, p2.z, maxDepth));
        points[5] = _cameraObj.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(p3.x, p3.z, maxDepth));

        Vector2[] uvs = new Vector2[6];
        // Fixed UVs: x equal to the screen width maps to 0.5, any other x to 0; y equal to the
        // screen height maps to 1, else 0. A uv of (width, 0.65 times height) becomes (0.5, 0).
        if (fixUV)
        {
            uvs[0] = new Vector2(uv1.x == Screen.width ? 0.5f : 0.0f, uv1.y == Screen.height ? 1.0f : 0.0f);
            uvs[1] = new Vector2(uv2.x == Screen.width ? 0.5f : 0.0f, uv2.y == Screen.height ? 1.0f : 0.0f);
            uvs[2] = new Vector2(uv3.x == Screen.width ? 0.5f : 0.0f, uv3.y == Screen.height ? 1.0f : 0.0f);
            uvs[3] = new Vector2(uv1.x == Screen.width ? 0.5f : 0.0f, uv1.y == Screen.height ? 1.0f : 0.0f);
            uvs[4] = new Vector2(uv2.x == Screen.width ? 0.5f : 0.0f, uv2.y == Screen.height ? 1.0f : 0.0f);
            uvs[5] = new Vector2(uv3.x == Screen.width ? 0.5f : 0.0f, uv3.y == Screen.height ? 1.0f : 0.0f);
        }
        else
        {
            // Otherwise UVs are divided by the screen size, so (width, height) becomes (1, 1).
            uvs[0] = new Vector2(uv1.x / Screen.width, uv1.y / Screen.height);
            uvs[1] = new Vector2(uv2.x / Screen.width, uv2.y / Screen.height);
            uvs[2] = new Vector2(uv3.x / Screen.width, uv3.y / Screen.height);
            uvs[3] = new Vector2(uv1.x / Screen.width, uv1.y / Screen.height);
            uvs[4] = new Vector2(uv2.x / Screen.width, uv2.y / Screen.height);
            uvs[5] = new Vector2(uv3.x / Screen.width, uv3.y / Screen.height);
        }

        // Eight triangles over points 0 to 2 (front) and 3 to 5 (back): one cap at each depth and
        // two triangles per side.
        int[] triangles = { 0, 1, 2,
                            5, 4, 3,
                            0, 3, 4,
                            0, 4, 1,
                            1, 4, 5,
                            1, 5, 2,
                            2, 5, 3,
                            2, 3, 0 };

        // Each triangle gets its own three vertices, 24 in all, so RecalculateNormals gives flat
        // faces instead of averaging across shared corners.
        Vector3[] tempVertices = new Vector3[triangles.Length];
        Vector2[] tempUvs = new Vector2[triangles.Length];
        int[] tempTriangles = new int[triangles.Length];

        int anchor = 0;

        for (int i = 0; i < triangles.Length / 3; ++i)
        {
            for (int j = 0; j < 3; j++)
            {
                tempVertices[anchor + j] = points[triangles[anchor + j]];
                tempUvs[anchor + j] = uvs[triangles[anchor + j]];
                tempTriangles[anchor + j] = anchor + j;
            }
            anchor = anchor + 3;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = tempVertices;
        mesh.uv = tempUvs;
        mesh.triangles = tempTriangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        return mesh;
    }

    /// <summary>
    /// Forwards to the current sound group, then stops tracking any automatic sound.
    /// </summary>
    public void PlayDtmf2()
    {
        currentSoundGroup.PlayDtmf2();
        StopAutoSound();
    }

    public void PlayDtmf3()
    {
        currentSoundGroup.PlayDtmf3();
        StopAutoSound();
    }

    /// <summary>
    /// Forwards to the current sound group without touching automatic sound tracking.
    /// </summary>
    public void PlayDtmf4()
    {
        currentSoundGroup.PlayDtmf4();
    }

    public void PlayDtmf5()
    {
        currentSoundGroup.PlayDtmf5();
    }

    public void PlayDtmf6()
    {
        currentSoundGroup.PlayDtmf6();
    }

    /// <summary>
    /// Forwards to the current sound group, then stops tracking any automatic sound.
    /// </summary>
    public void PlayDtmf7()
    {
        currentSoundGroup.PlayDtmf7();
        StopAutoSound();
    }

    public void PlayDtmf8()
    {
        currentSoundGroup.PlayDtmf8();
    }

    /// <summary>
    /// Stops tracking the automatic sound before forwarding to the current group.
    /// </summary>
    public void PlayDtmf9()
    {
        StopAutoSound();
        currentSoundGroup.PlayDtmf9();
    }

    public void PlayDtmf0()
    {
        StopAutoSound();
        currentSoundGroup.PlayDtmf0();
    }

    public void PlayDtmf1()
    {
        currentSoundGroup.PlayDtmf1();
    }

    /// <summary>
    /// Stops tracking the automatic sound before forwarding to the current group.
    /// </summary>
    public void PlayDtmfKM()
    {
        StopAutoSound();
        currentSoundGroup.PlayDtmfKM();
    }

    public void PlayDtmfSP()
    {
        currentSoundGroup.PlayDtmfSP();
    }

    /// <summary>
    /// Stops the previous group, if any, before switching; method_Init, method_Departures and
    /// method_Brake call this.
    /// </summary>
    private void ChangeSoundGroup(SoundGroup group)
    {
        if (currentSoundGroup != null)
        {
            currentSoundGroup.Stop();
        }
        currentSoundGroup = group;
    }
}
