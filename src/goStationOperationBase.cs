/*
 * Shared base for station backdrops. Start collects child Images that carry their own material,
 * and Scroll slides those materials' texture offsets, with the object named window at half rate.
 * SetIn and SetOut record dispType, which subclasses read in their Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;

public class goStationOperationBase : goBehaviourBase {
	protected enum StationDispType{
		In,
		Out,
	}

	protected Vector2 _bgOfs = Vector2.zero;
    protected Vector2 _bgWinOfs = Vector2.zero;
	protected StationDispType dispType;

    protected List<Image> _imageList = new List<Image>();
    public virtual void Start(){
        Image[] imgArray = gameObject.GetComponentsInChildren<Image>();

        for(int i = 0;i < imgArray.Length;++i){
            // Image.material falls back to the shared default material, which must not be
            // scrolled, so only images with their own material are collected.
            Material mat = imgArray[i].material;
            if(mat != imgArray[i].defaultMaterial){
                _imageList.Add(imgArray[i]);
            }
        }
    }

    public virtual void Scroll(float value)
    {
        _bgOfs.x-=value;
        // With value 0.1 the background offset drops by 0.1 and the window's by 0.05.
        _bgWinOfs.x-=value * 0.5f;

        foreach(Image img in _imageList){
            if(img.gameObject.name != "window"){
                img.material.SetTextureOffset("_MainTex",_bgOfs);
            }
            else{
                img.material.SetTextureOffset("_MainTex",_bgWinOfs);
            }
        }
    }

	/// <summary>
	/// Subclasses read dispType inside Start, so this must run before Start. If it is never called,
	/// dispType keeps the enum's zero value, In.
	/// </summary>
	public virtual void SetIn()
	{
		dispType = StationDispType.In;
	}

	public virtual void SetOut()
	{
		dispType = StationDispType.Out;
	}

	public virtual void StartPeopleAnimation()
	{

	}
}
