using UnityEngine;

/// <summary>
/// A dragged tool: remembers the collider it touches and hands enter, stay and exit to its handler.
/// </summary>
public class CollisionTriggerTool : MonoBehaviour
{
	public CollisionTriggerHandler _handler;

	Collider2D _currentCollider;
	public Collider2D CurrentCollider {
		get { return _currentCollider; }
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		_currentCollider = other;
		if (null != _handler)
		{
			_handler.OnToolEnter(this);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (null != _handler)
		{
			_handler.OnToolStay(this);
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (null != _handler)
		{
			_handler.OnToolExit(this);
		}
		_currentCollider = null;
	}
}
