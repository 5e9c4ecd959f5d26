using UnityEngine;

/// <summary>
/// No members: the component adds nothing but its type to an object.
/// </summary>
public class MissionController : MonoBehaviour
{
}
