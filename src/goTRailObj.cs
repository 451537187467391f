/*
 * Instantiates the Track/rail00 prefab as this track object's model on the Rail sorting layer.
 * Rail pieces sit at the origin; any other kind, which here is SubRail, is shifted 2 units along
 * x.
 */
using UnityEngine;
using Framework;

public class goTRailObj : goTrackObjBase
{
    protected override void CreateModel()
    {
        GameObject source = Resources.Load<GameObject>("Track/rail00");
        _obj = (GameObject)Object.Instantiate(source);
        _obj.name = source.name;
        _obj.transform.SetParent(this.transform);
        if (_trackObjData._Kind == goTrackObjManager.eTrackObjKind.Rail)
        {
            _obj.transform.localPosition = Vector3.zero;
        }
        else
        {
            _obj.transform.localPosition = new Vector3(2.0f,0.0f,0.0f);
        }
        _obj.transform.localRotation = Quaternion.identity;

        _model = _obj.AddComponent<goModelBase>();
        _model.SetSortingLayer("Rail");
    }
}
