/*
 * Instantiates the Track/TreeObj prefab at 5x scale on the Tree sorting layer. It applies the
 * background texture for the player's current background number when one is loaded, and re-applies
 * the depth-based sideways shift from convertRasterPos at creation and on every later frame.
 */
using UnityEngine;
using Framework;

public class goTTreeObj : goTrackObjBase
{
    private Material _treeMaterial;

    protected override void CreateModel()
    {
        GameObject source = Resources.Load<GameObject>("Track/TreeObj");
        _obj = (GameObject)Object.Instantiate(source);
        _obj.name = source.name;
        _obj.transform.SetParent(this.transform);
        _obj.transform.localRotation = Quaternion.identity;
        _obj.transform.localScale = new Vector3(5.0f,5.0f,1.0f);

        _model = _obj.AddComponent<goModelBase>();
        _model.SetSortingLayer("Tree");

        int bgNo = goSingletonBehaviour<goPlayerData>.Instance.GetBgNo();
        Texture tex =  _trackObjManager.GetBgObjTexture(bgNo);
        
        if(tex!=null){
            _model.SetTexture("_MultipleTexture",tex);
        }

        
        convertRasterPos(Vector3.zero);
    }

    protected override void OnUpdate()
    {
        convertRasterPos(Vector3.zero);
    }
}
