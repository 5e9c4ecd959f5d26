/*
 * Loads the selected role's model from Resources and parks it off-screen at _waitPos until its
 * handler finishes Init. It then moves the model into place and reports that it is ready.
 * Animations are played by name, and when one finishes the model returns to its default animation
 * before the caller's callback runs; the canvas uses this to chain poses. The focus methods tween
 * the position and scale of _view together over one second.
 */
using Utils;
using UnityEngine;
using DG.Tweening;

public class Level6ViewController : MonoBehaviour
{
	public Transform _view;
	public Transform _modelParent;

	private ModelHandler _model;

	/// <summary>
	/// Off-screen holding position used while the model initialises.
	/// </summary>
	private Vector3 _waitPos = new Vector3(2000, 2000, 0);
	private Vector3 _modelPos = new Vector3(-1.12f, -3.55f, 0);
	private float _modelScale = 0.7f;

	public void Init(CallbackType.CallbackV callback)
	{
		_model = InitModel(GameManager.Instance.Role, _modelScale, () =>
		{
			// The model is moved to its scene position only once its handler reports ready.
			_model.transform.localPosition = _modelPos;

			callback();
		});
	}

	private ModelHandler InitModel(GameManager.RoleType roleType, float scale, CallbackType.CallbackV callback)
	{
		string modelName = string.Format("ModelFull/{0}", roleType.ToString());
		GameObject prefab = Resources.Load<GameObject>(modelName);

		GameObject modelObj = Instantiate(prefab);
		modelObj.transform.SetParent(_modelParent);
		// Reuses the prefab's name, so the instance has no "(Clone)" suffix.
		modelObj.name = prefab.name;

		modelObj.transform.localPosition = _waitPos;
		modelObj.transform.localScale = new Vector3(scale, scale, 1);
		ModelHandler modelHandler = modelObj.GetComponent<ModelHandler>();
		modelHandler.Init(() =>
		{
			modelHandler.DoDefaultAnim();
			callback();
		});

		return modelHandler;
	}

	public ModelHandler GetSelectRole()
	{
		return _model;
	}

	#region 镜头
	private void FocusViewPart(Vector3 viewToPos, float viewToScale)
	{
		// Skips the move whenever the x scale already matches, even if the target position
		// differs.
		if (_view.localScale.x == viewToScale)
		{
			return;
		}

		Sequence focusSequence = DOTween.Sequence();
		focusSequence.Append(_view.DOLocalMove(viewToPos, 1.0f));
		focusSequence.Join(_view.DOScale(new Vector3(viewToScale, viewToScale, 1), 1.0f));
	}

	public void FocusView()
	{
		Vector3 viewToPos = Vector3.zero;
		float viewToScale = 1.0f;

		FocusViewPart(viewToPos, viewToScale);
	}

	public void FocusLeft()
	{
		Vector3 viewToPos;
		float viewToScale;

		if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
		{
			viewToPos = new Vector3(0.98f, 0.61f, 0);
			viewToScale = 1.3f;
		}
		else
		{
			viewToPos = new Vector3(0.98f, 0.61f, 0);
			viewToScale = 1.3f;
		}

		FocusViewPart(viewToPos, viewToScale);
	}

	public void FocusRight()
	{
		Vector3 viewToPos;
		float viewToScale;

		if (GameManager.Instance.Role == GameManager.RoleType.Ballet)
		{
			viewToPos = new Vector3(-0.74f, -0.2f, 0);
			viewToScale = 1.25f;
		}
		else
		{
			viewToPos = new Vector3(-0.74f, -0.2f, 0);
			viewToScale = 1.25f;
		}

		FocusViewPart(viewToPos, viewToScale);
	}
	#endregion

	public float PlayRoleAnimation(GameManager.RoleType roleType, int animIndex, CallbackType.CallbackV callback)
	{
		// Example: index 3 gives "am3" for Ballet and "hiphop_3" for any other role.
		string rolePrefix = roleType == GameManager.RoleType.Ballet ? "am" : "hiphop_";
		string animName = string.Format("{0}{1}", rolePrefix, animIndex);

		return PlayRoleAnimationByName(roleType, animName, callback);
	}

	public float PlayRoleAnimationByName(GameManager.RoleType roleType, string animName, CallbackType.CallbackV callback)
	{
		Debug.Log("animName:" + animName);
		// Returns whatever duration the model reports, and resets to the default animation before
		// calling back.
		float duration = _model.PlayAnimation(animName, () =>
		{
			// default
			_model.DoDefaultAnim();

			callback();
		});

		return duration;
	}
}
