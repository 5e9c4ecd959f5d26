// Stand-in for the DragonBones skeleton package: an armature component whose animation prints what plays.
using UnityEngine;

namespace DragonBones
{
	public class Animation
	{
		readonly UnityArmatureComponent _owner;

		internal Animation(UnityArmatureComponent owner)
		{
			_owner = owner;
		}

		public void Play(string animationName, int playTimes = -1)
		{
			EngineLoop.Print(string.Format("[armature] {0}: {1}", _owner.name, animationName));
		}
	}

	public class UnityArmatureComponent : MonoBehaviour
	{
		Animation _animation;

		public Animation animation
		{
			get { return _animation ?? (_animation = new Animation(this)); }
		}
	}
}
