// Stand-ins for third-party components the scripts use: UGUIDrag (drag a UI rect), Particle2DUGUI
// (UI particles that print when they play) and RenderTexturePainter (a paint canvas whose render
// texture holds real pixels).
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public bool canDrag = true;
	public bool releaseAutoBack = true;
	public RectTransform dragTarget;
	public UnityEvent onDragStart = new UnityEvent();
	public UnityEvent onDragEnd = new UnityEvent();
	[NonSerialized] bool _dragging;
	[NonSerialized] Vector2 _startPos;

	RectTransform Target
	{
		get { return dragTarget != null ? dragTarget : GetComponent<RectTransform>(); }
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!canDrag)
		{
			return;
		}
		_dragging = true;
		_startPos = Target.anchoredPosition;
		onDragStart.Invoke();
	}

	/// <summary>Puts the dragged rect at the pointer's position.</summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (_dragging && eventData != null)
		{
			Target.anchoredPosition = eventData.position;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!_dragging)
		{
			return;
		}
		_dragging = false;
		onDragEnd.Invoke();
		if (releaseAutoBack)
		{
			Target.DOAnchorPos(_startPos, 0.3f);
		}
	}
}

public class Particle2DUGUI : MonoBehaviour
{
	public void Play()
	{
		EngineLoop.Print("[particle] " + name);
	}
}

public class RenderTexturePainter : MonoBehaviour
{
	public int canvasWidth;
	public int canvasHeight;
	public Texture sourceTexture;
	public bool isShowSource;
	[NonSerialized] public bool isInited;
	[NonSerialized] public RenderTexture renderTexture;

	/// <summary>Makes the canvas; it starts with the source picture when isShowSource, else clear.</summary>
	public void Init()
	{
		renderTexture = new RenderTexture(canvasWidth, canvasHeight, 0);
		if (isShowSource && sourceTexture != null)
		{
			Graphics.Blit(sourceTexture, renderTexture);
		}
		isInited = true;
	}

	/// <summary>Fills the canvas with the whole source picture.</summary>
	public void ShowScribbleComplete()
	{
		if (renderTexture != null && sourceTexture != null)
		{
			Graphics.Blit(sourceTexture, renderTexture);
		}
	}
}
