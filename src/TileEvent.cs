using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// An event a tile plays, such as a reaction or an attack. While its clip plays it is the tile's
/// ActiveEvent; when the clip has played, Callback is called if set.
/// </summary>
public class TileEvent : MonoBehaviour
{
	public string EventName;
	public AnimationClip Clip;
	public Action Callback;

	protected Tile mTile;

	public virtual void DoEvent()
	{
		mTile = GetComponent<Tile>();
		mTile.ActiveEvent = this;
		Debug.Log(name + " plays " + EventName);
		StartCoroutine("CheckEventAnimationComplete");
	}

	IEnumerator CheckEventAnimationComplete()
	{
		for (float time = 0.0f; time < Clip.length; time += Time.deltaTime)
			yield return null;

		mTile.ActiveEvent = null;
		OnEventComplete();
		if (Callback != null)
			Callback();
	}

	protected virtual void OnEventComplete() { }
}
