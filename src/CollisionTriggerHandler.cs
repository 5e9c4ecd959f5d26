/*
 * Turns a tool's enter, stay and exit reports into either one immediate action or a timed dwell.
 * In dwell mode, entering resets the timer and done flag and starts the area particle and sound.
 * Each stay then adds the frame time, and on reaching _inAreaTime, OnInAreaDone runs once and
 * stops the particle. Subclasses override the virtual steps and use the tip and callback helpers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reacts to a tool touching its area: at once when _isActionImmediately, else after the tool has
/// stayed _inAreaTime seconds.
/// </summary>
public class CollisionTriggerHandler : MonoBehaviour
{
	public bool _isActionImmediately = false;
	public float _inAreaTime = 1f;
	public GameObject _particleAreaTrigger;
	public AudioClip _triggerSound;

	[SerializeField]
	protected UnityEvent _onAreaTriggerCallback = new UnityEvent();
	public UnityEvent OnAreaTriggerCallback {
		get { return _onAreaTriggerCallback; }
	}

	[SerializeField]
	protected UnityEvent _onChangeActionCallback = new UnityEvent();
	public UnityEvent OnChangeActionCallback {
		get { return _onChangeActionCallback; }
	}

	/// <summary>
	/// There is one count for every tool, so a second tool entering restarts the dwell.
	/// </summary>
	float _inAreaTimeCount = 0f;
	bool _isInAreaDone = false;

	public void OnToolEnter(CollisionTriggerTool tool)
	{
		if (_isActionImmediately)
		{
			ActionImmediately(tool);
		}
		else
		{
			OnInAreaStart(tool);
		}
	}

	public void OnToolStay(CollisionTriggerTool tool)
	{
		if (!_isActionImmediately)
		{
			OnInAreaWhile(tool);
		}
	}

	public void OnToolExit(CollisionTriggerTool tool)
	{
		// Leaving resets only the count; _isInAreaDone stays set until the next enter clears it,
		// so re-entering after completion can complete again.
		_inAreaTimeCount = 0f;
	}

	protected virtual void ActionImmediately(CollisionTriggerTool tool)
	{
	}

	protected virtual void OnInAreaStart(CollisionTriggerTool tool)
	{
		_inAreaTimeCount = 0f;
		_isInAreaDone = false;
		PlayTriggerParticle(_particleAreaTrigger);
		PlayTriggerSound();
	}

	protected virtual void OnInAreaWhile(CollisionTriggerTool tool)
	{
		if (_isInAreaDone)
		{
			return;
		}
		_inAreaTimeCount += Time.deltaTime;
		// With _inAreaTime 1 at 60 frames a second, roughly 60 stay frames pass before the area
		// counts as done.
		if (_inAreaTimeCount >= _inAreaTime)
		{
			_isInAreaDone = true;
			OnInAreaDone(tool);
		}
	}

	protected virtual void OnInAreaDone(CollisionTriggerTool tool)
	{
		if (null != _particleAreaTrigger)
		{
			ParticleSystem particle = _particleAreaTrigger.GetComponent<ParticleSystem>();
			if (null != particle)
			{
				particle.Stop();
			}
		}
	}

	protected void PlayTriggerParticle(GameObject particleObj)
	{
		if (null == particleObj)
		{
			return;
		}
		particleObj.SetActive(true);
		ParticleSystem particle = particleObj.GetComponent<ParticleSystem>();
		if (null != particle)
		{
			particle.Play();
		}
	}

	protected void PlayTriggerSound()
	{
		if (null != _triggerSound)
		{
			AudioManager.Instance.PlaySoundEffect(_triggerSound);
		}
	}

	protected void OnChangeAction()
	{
		OnChangeActionCallback.Invoke();
	}

	/// <summary>
	/// Shows the hint and pulses it until HideTargetTip.
	/// </summary>
	protected void ShowTargetTip(SpriteRenderer tip)
	{
		tip.enabled = true;
		// Killing first keeps repeated calls from stacking pulses. Resetting the scale makes the
		// endless yoyo run between 1 and 1.2.
		tip.transform.DOKill();
		tip.transform.localScale = Vector3.one;
		tip.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo);
	}

	protected void HideTargetTip(SpriteRenderer tip)
	{
		tip.transform.DOKill();
		tip.enabled = false;
	}
}
