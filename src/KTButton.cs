using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The game's button: pressing shrinks it to 0.9 of its default scale, releasing restores the
/// scale and fires OnClick. A disabled button does nothing.
/// </summary>
public class KTButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	protected UnityEvent _onDown = new UnityEvent();
	public UnityEvent OnDown {
		get { return _onDown; }
	}

	[SerializeField]
	protected UnityEvent _onClick = new UnityEvent();
	public UnityEvent OnClick {
		get { return _onClick; }
	}

	Vector3 _scaleDefault = Vector3.one;

	void Awake()
	{
		_scaleDefault = transform.localScale;
	}

	public void SetScaleDefault(float x, float y)
	{
		_scaleDefault = new Vector3(x, y, _scaleDefault.z);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}
		transform.localScale = _scaleDefault * 0.9f;
		OnDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}
		transform.localScale = _scaleDefault;
		OnClick.Invoke();
	}
}
