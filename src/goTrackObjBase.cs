/*
 * Base for objects carried along the track. Update spends the first frame placing the object at
 * its record's position and building the model through CreateModel, then calls OnUpdate on every
 * later frame. The manager and the record must be set before the first Update, because seqInit
 * reads the record.
 */
using UnityEngine;
using Framework;

public class goTrackObjBase : goBehaviourBase
{
    public enum eSequenceNo{
        Init,
        Run,
    }

    private int _sequenceNo=0;
    private int _seqStep=0;
    protected goTrackObjManager _trackObjManager;
    protected goTrackObjManager.TrackObjData _trackObjData;
    protected GameObject _obj;
    protected goModelBase _model;

    public void SetTrackObjManager(goTrackObjManager mgr){
        _trackObjManager = mgr;
    }
    public void SetTrackObjData(goTrackObjManager.TrackObjData data){
        _trackObjData = data;
    }

    public void SetSequenceNo(eSequenceNo sequenceNo, int seqStep = 0)
    {
        _sequenceNo = (int)sequenceNo;
        _seqStep = seqStep;
    }
    public virtual void Update()
    {
        switch ((eSequenceNo)_sequenceNo)
        {
            case eSequenceNo.Init:
                // seqInit always returns true, so Run starts on the second frame.
                if (seqInit())
                {
                    SetSequenceNo(eSequenceNo.Run);
                }
                break;
            case eSequenceNo.Run:
                if (seqRun())
                {
                    break;
                }
                break;
        }

    }

    public virtual bool seqInit(){
        setupInitPos();
        CreateModel();
        return true;
    }
    public virtual bool seqRun(){
        OnUpdate();
        return false;
    }

    protected virtual void CreateModel(){

    }
    protected virtual void OnUpdate(){
    }

    private void setupInitPos(){
        transform.localPosition = _trackObjData._Pos;
    }

    protected void convertRasterPos(Vector3 pos){
        goTrackScene trackScene = goTrackScene.Instance;
        float magnification = trackScene.GetAddingMagnification();
        Camera camera = trackScene.GetCamera();
        // The depth factor is z / 200, clamped to 0..2. At world z 100 it is 0.5, so with
        // magnification 2 the model shifts 0.25 * 2 * -10 = -5 on x; from z 400 on, the shift caps
        // at -40 times magnification.
        float magZ = Mathf.Clamp(this.transform.position.z / 200.0f,0.0f,2.0f);
        pos.x = pos.x + magZ * magZ* magnification * -10.0f;
        _obj.transform.localPosition = pos;
    }

    public void AddPos(float x,float y,float z){
        Vector3 addVec = new Vector3(x,y,z);
        AddPos(addVec);
    }

    public void AddPos(Vector3 addVec){
        // The manager calls this with the same delta it adds to the record, which keeps the two
        // positions equal.
        transform.localPosition += addVec;
    }
}
