/*
 * Spawns a new RateUsCanvas prefab from Resources on every rate-us tap.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour
{
	public void RateUsOnClick()
	{
		Instantiate(Resources.Load<RateUsController>("RateUsCanvas"));
	}
}
