using UnityEngine;
using System.Collections;

/// <summary>
/// A pending load of one asset from a downloaded bundle. A coroutine yields on it until the load is
/// done, then reads asset.
/// </summary>
public class LoadAssetRequest : IEnumerator
{
	public AssetBundleRequest assetBundleRequest;

	public Object asset
	{
		get { return assetBundleRequest.asset; }
	}

	public object Current
	{
		get { return null; }
	}

	public bool MoveNext()
	{
		return !assetBundleRequest.isDone;
	}

	public void Reset()
	{
	}
}
