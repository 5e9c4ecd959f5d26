/*
 * Keeps at most one network-loading overlay: Show creates it only when none exists, Remove
 * destroys it now or after a delay, and OnDestroy clears the static reference so Show can create
 * it again.
 */
using UnityEngine;

public class NetLoading : MonoBehaviour {
	private static NetLoading _instance = null;

	void Awake() {
		gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
	}

	public static void Show() {
		if (null != _instance) {
			return;
		}
		_instance = Instantiate<NetLoading>(Resources.Load<NetLoading>("NetLoading"));
	}

	public static void Remove(float delay = 0F) {
		if (null == _instance) {
			return;
		}
		if (delay > 0F) {
			_instance.Invoke("Dispose", delay);
		} else {
			_instance.Dispose();
		}
	}

	public void Dispose() {
		Destroy(gameObject);
	}

	void OnDestroy() {
		_instance = null;
	}
}
