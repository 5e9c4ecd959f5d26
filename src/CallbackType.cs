using System;
using UnityEngine.Events;

namespace Utils
{
}

/// <summary>
/// Callback delegates and serializable events shared by the scripts.
/// </summary>
public class CallbackType
{
	public delegate void CallbackV();
	public delegate void CallbackI(int index);
	public delegate void CallbackB(bool isTrue);

	[Serializable]
	public class UnityEventV : UnityEvent
	{
	}

	[Serializable]
	public class UnityEventI : UnityEvent<int>
	{
	}
}
