/*
 * Scrolls a station backdrop sideways with one pillar row and two object rows. Start gathers
 * these, the window, the chair and the people group that matches dispType, picks the window sprite
 * for the time zone and runs InitPos. Scroll moves the pillars, the first object row, the chair
 * and the people right by value times 1000 and wraps each one past its limit. The second object
 * row is never moved directly; updateObj recomputes it from the first row by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;

public class goStationOperation01 : goStationOperationBase {
    private GameObject _windowObj;
    private GameObject _chairObj;
    private GameObject _peopleObj;
    /// <summary>
    /// Three pillars 464 apart; the wrap in Scroll moves a pillar back by all three spacings.
    /// </summary>
    private List<GameObject> _pillar00List = new List<GameObject>();
    /// <summary>
    /// Moved by Scroll. _obj02List copies these positions by index in updateObj, so it needs at
    /// least as many children.
    /// </summary>
    private List<GameObject> _obj01List = new List<GameObject>();
    private List<GameObject> _obj02List = new List<GameObject>();

    public override void Start(){
        base.Start();

        GameObject root = GameObjectExtensions.FindDeep(gameObject,"pillar00_root");
        for(int i =  0;i < root.transform.childCount;++i){
            _pillar00List.Add(root.transform.GetChild(i).gameObject);
        }

        GameObject obj01_root = GameObjectExtensions.FindDeep(gameObject,"obj01_root");
        for(int i =  0;i < obj01_root.transform.childCount;++i){
            _obj01List.Add(obj01_root.transform.GetChild(i).gameObject);
        }

        GameObject obj02_root = GameObjectExtensions.FindDeep(gameObject,"obj02_root");
        for(int i =  0;i < obj02_root.transform.childCount;++i){
            _obj02List.Add(obj02_root.transform.GetChild(i).gameObject);
        }

        _windowObj = GameObjectExtensions.FindDeep(gameObject,"window");
        _chairObj = GameObjectExtensions.FindDeep(gameObject,"chair00");

        _peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupIn");
        if(dispType == StationDispType.In){
            GameObject peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupOut");
            peopleObj.SetActive(false);
        }
        else{
            _peopleObj.SetActive(false);
            _peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupOut");
        }

        Image img = _windowObj.GetComponent<Image>();
        int timeZoneNum = goSingletonBehaviour<goPlayerData>.Instance.GetTimeZone();

        goRouteManager.eTimeZone timeZone = (goRouteManager.eTimeZone)timeZoneNum;
        switch(timeZone){
        case goRouteManager.eTimeZone.Noon:img.sprite = Resources.Load<Sprite>("Station/Texture/station01_bg00");break;
        case goRouteManager.eTimeZone.Evening:img.sprite = Resources.Load<Sprite>("Station/Texture/station01_bg00b");break;
        case goRouteManager.eTimeZone.Night:img.sprite = Resources.Load<Sprite>("Station/Texture/station01_bg00c");break;
        }
        InitPos();
    }
    
    public void InitPos(){
        Vector3 vec = Vector3.zero;
        for(int i =  0;i < _pillar00List.Count;++i){
            vec = _pillar00List[i].transform.localPosition;
            // i = 0, 1 and 2 give -696, -232 and 232, which matches the 1392 jump in Scroll.
            vec.x = 464.0f * (i-1) - 232.0f;
            _pillar00List[i].transform.localPosition = vec;
        }

        for(int i =  0;i < _obj01List.Count;++i){
            vec = _obj01List[i].transform.localPosition;
            // Objects sit 200 apart from -600: i = 0 gives -600 and i = 5 gives 400.
            vec.x = 200.0f * (i-3);
            _obj01List[i].transform.localPosition = vec;
        }
        updateObj();

        vec = _chairObj.transform.localPosition;
        vec.x = Random.Range(0,2) * -320.0f;
        _chairObj.transform.localPosition = vec;
    }

    private void updateObj(){
        for(int i =  0;i < _obj01List.Count;++i){
            Vector3 obj01vec = _obj01List[i].transform.localPosition;
            // The shift toward x = 0 grows with distance from it. At -600 the factor is 1.5, so
            // the paired object sits 48 closer to the centre, at -552.
            float magnification = ((obj01vec.x) * -0.0025f);

            Vector3 vec = _obj02List[i].transform.localPosition;
            vec.x = obj01vec.x +  magnification * 32.0f;
            _obj02List[i].transform.localPosition = vec;
        }

    }

    public override void Scroll(float value)
    {
        base.Scroll(value);
        float sx = value * 1000.0f;
        Vector3 vec;

        foreach(GameObject obj in _pillar00List){
            vec = obj.transform.localPosition;
            vec.x += sx;
            if(vec.x > 464.0f ){
                // A pillar past 464 moves back three spacings; for example, 470 becomes -922.
                vec.x -= 464.0f * 3.0f;
            }
            obj.transform.localPosition = vec;
        }

        foreach(GameObject obj in _obj01List){
            vec = obj.transform.localPosition;
            vec.x += sx;
            // Past 600 an object moves back 1200; for example, 610 becomes -590. Six objects 200
            // apart fill that span.
            if(vec.x > 1200.0f/2.0f ){
                vec.x -= 1200.0f;
            }
            obj.transform.localPosition = vec;
        }

        updateObj();

        vec = _chairObj.transform.localPosition;
        vec.x += sx;
        if(vec.x > 800.0f ){
            // Subtracts 1600 or 1280, since the random term is 0 or -320.
            vec.x -= 1600.0f + Random.Range(0,2) * -320.0f;
        }
        _chairObj.transform.localPosition = vec;

        vec = _peopleObj.transform.localPosition;
        vec.x += sx;
        if(vec.x > 800.0f ){
            // People wrap back by 800 once they pass 800.
            vec.x -= 800.0f;
        }
        _peopleObj.transform.localPosition = vec;
    }

    public override void StartPeopleAnimation()
    {
        // Sets the Animator bool Lamp on whichever people group Start left active.
        _peopleObj.GetComponent<Animator>().SetBool("Lamp",true);
    }
}
