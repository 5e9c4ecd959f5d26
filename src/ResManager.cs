using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads PNG images from StreamingAssets or persistent data. Async loads answer on a later frame;
/// an asset stays in the cache while its cached flag is set, and a load of the same url, type and
/// path then hands back that same Asset.
/// </summary>
public class ResManager : MonoBehaviour
{
	public enum AssetType
	{
		Texture2D,
		Sprite
	}

	public enum AssetPath
	{
		StreamingAssets,
		PersistentData
	}

	[Serializable]
	public class Asset
	{
		public string url;
		public AssetType assetType;
		public AssetPath assetPath;
		public bool isAsync = true;

		[NonSerialized] public Texture2D texture;
		[NonSerialized] public Sprite sprite;
		[NonSerialized] public bool cached;

		public Asset()
		{
		}

		public Asset(string url, AssetType assetType, AssetPath assetPath, bool isAsync = true)
		{
			this.url = url;
			this.assetType = assetType;
			this.assetPath = assetPath;
			this.isAsync = isAsync;
		}
	}

	public delegate void AssetCallback(Asset asset);

	static ResManager _instance = null;
	public static ResManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("ResManager");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<ResManager>();
			}
			return _instance;
		}
	}

	Dictionary<string, Asset> _dicCache = new Dictionary<string, Asset>();

	static string GetKey(Asset asset)
	{
		return string.Format("{0}|{1}|{2}", asset.assetPath, asset.assetType, asset.url);
	}

	public void LoadAsset(Asset asset, AssetCallback onSuccess, AssetCallback onFail)
	{
		if (asset.isAsync)
		{
			StartCoroutine(DoLoadAsync(asset, onSuccess, onFail));
		}
		else
		{
			DoLoad(asset, onSuccess, onFail);
		}
	}

	IEnumerator DoLoadAsync(Asset asset, AssetCallback onSuccess, AssetCallback onFail)
	{
		yield return null;
		DoLoad(asset, onSuccess, onFail);
	}

	void DoLoad(Asset asset, AssetCallback onSuccess, AssetCallback onFail)
	{
		Asset cachedAsset;
		if (_dicCache.TryGetValue(GetKey(asset), out cachedAsset) && cachedAsset.cached)
		{
			onSuccess(cachedAsset);
			return;
		}

		string root = asset.assetPath == AssetPath.StreamingAssets ? Application.streamingAssetsPath : Application.persistentDataPath;
		string path = Path.Combine(root, asset.url);
		Texture2D texture = new Texture2D(2, 2);
		if (!File.Exists(path) || !texture.LoadImage(File.ReadAllBytes(path)))
		{
			onFail(asset);
			return;
		}
		texture.name = asset.url;
		asset.texture = texture;
		if (asset.assetType == AssetType.Sprite)
		{
			asset.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
		_dicCache[GetKey(asset)] = asset;
		onSuccess(asset);
	}

	/// <summary>
	/// Drops an asset that is no longer cached and destroys its texture.
	/// </summary>
	public void DisposeAsset(Asset asset)
	{
		if (null == asset || asset.cached)
		{
			return;
		}
		Asset cachedAsset;
		if (_dicCache.TryGetValue(GetKey(asset), out cachedAsset) && cachedAsset == asset)
		{
			_dicCache.Remove(GetKey(asset));
		}
		if (null != asset.texture)
		{
			Destroy(asset.texture);
		}
		asset.texture = null;
		asset.sprite = null;
	}
}
