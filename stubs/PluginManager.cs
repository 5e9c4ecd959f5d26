// Stand-in for the native plug-in layer (store, rating, ads). Nothing is bought here: IsPurchased
// answers false unless a test's own call sets it, through an internal setter seen by tests only.
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
	static PluginManager _instance;
	readonly HashSet<string> _purchased = new HashSet<string>();

	public static PluginManager Instance
	{
		get { return _instance ?? (_instance = new PluginManager()); }
	}

	internal void SetPurchased(string productId, bool owned)
	{
		if (owned)
		{
			_purchased.Add(productId);
		}
		else
		{
			_purchased.Remove(productId);
		}
	}

	public bool IsPurchased(string productId)
	{
		bool owned = _purchased.Contains(productId);
		EngineLoop.Print(string.Format("[plugin] IsPurchased {0}: {1}", productId, owned));
		return owned;
	}

	public void RateUs()
	{
		EngineLoop.Print("[plugin] RateUs");
	}

	public void EnterModule(string screenName, bool isShowAd)
	{
		EngineLoop.Print(string.Format("[plugin] EnterModule {0} ad={1}", screenName, isShowAd));
	}

	public void ShowBanner()
	{
		EngineLoop.Print("[plugin] ShowBanner");
	}
}
