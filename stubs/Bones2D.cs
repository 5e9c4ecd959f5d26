// Stand-in for the Bones2D skeleton package: an Armature is a tree of named attachments whose
// MeshRenderers show the textures swapped in by ChangeSpriteFrame and ChangeSpriteMesh.
using UnityEngine;

namespace Bones2D
{
	public class Armature : MonoBehaviour
	{
		public Animator animator;
		[SerializeField] int _sortingOrder;

		/// <summary>Sets the order of every renderer in the armature.</summary>
		public int sortingOrder
		{
			get { return _sortingOrder; }
			set
			{
				_sortingOrder = value;
				foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
				{
					r.sortingOrder = value;
				}
			}
		}

		public GameObject GetAttachmentByName(string attachmentName)
		{
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				if (t.name == attachmentName)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public void ChangeSpriteFrame(string spriteFrameName, Texture2D texture, Material material)
		{
			GameObject attachment = GetAttachmentByName(spriteFrameName);
			attachment.GetComponent<SpriteFrame>().texture = texture;
			attachment.GetComponent<MeshRenderer>().material.mainTexture = texture;
		}

		public void ChangeSpriteMesh(string spriteMeshName, Texture2D texture, Material material)
		{
			GetAttachmentByName(spriteMeshName).GetComponent<MeshRenderer>().material.mainTexture = texture;
		}
	}

	public class SpriteFrame : MonoBehaviour
	{
		public Texture2D texture;
	}
}
