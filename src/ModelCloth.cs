/*
 * Puts one clothing item on a set of armature slots: for an item index it loads one texture per
 * slot name, swaps it in, and keeps the loaded asset so it can be released when that slot changes
 * again. ModelHandler sets Model and RoleType and calls UpdateCloth; HideCloth only turns the slot
 * renderers off.
 */
using UnityEngine;

public class ModelCloth : MonoBehaviour
{
    public ModelHandler.CLOTH_TYPE _clothType;
    public string[] _arraySlotName;

    Bones2D.Armature _model;
    public Bones2D.Armature Model
    {
        set { _model = value; }
    }
    GameManager.RoleType _roleType;
    public GameManager.RoleType RoleType
    {
        set { _roleType = value; }
    }

    public string _formatImage = "{0}.png";

    /// <summary>
    /// One asset per slot, matched by position in _arraySlotName; created on the first UpdateCloth.
    /// </summary>
    ResManager.Asset[] _arrayLastAsset;
    public void UpdateCloth(int index, CallbackType.CallbackI callback = null)
    {
        if(null == _arrayLastAsset || _arrayLastAsset.Length == 0)
        {
            _arrayLastAsset = new ResManager.Asset[_arraySlotName.Length];
        }
        for (int slotIndex = 0; slotIndex < _arraySlotName.Length; slotIndex++)
        {
            string item = _arraySlotName[slotIndex];
            // Only the last slot's request carries the callback, so the caller gets one callback
            // per UpdateCloth call.
            var finalCallback = slotIndex == _arraySlotName.Length - 1 ? callback : null;
            UpdateClothBySlotName(index, item, slotIndex, finalCallback);
        }
    }

    /// <summary>
    /// Format arguments are role name, slot name and item index; the default format uses only the
    /// role, giving for example Ballet.png.
    /// </summary>
    string GetUrlByIndex(int index, string slotName)
    {
        return string.Format(_formatImage, _roleType.ToString(), slotName, index);
    }

    void UpdateClothBySlotName(int index, string dbSlotName, int cacheIndex, CallbackType.CallbackI callback = null)
    {
        var attachment = _model.GetAttachmentByName(dbSlotName);
        string url = GetUrlByIndex(index, dbSlotName);
        ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Texture2D, ResManager.AssetPath.StreamingAssets), (obj) =>
        {
            if (null != obj.texture)
            {
                var lastAsset = _arrayLastAsset[cacheIndex];
                // The previous texture for this slot is released unless the load returned the same
                // asset.
                if (lastAsset != null && lastAsset != obj)
                {
                    lastAsset.cached = false;
                    ResManager.Instance.DisposeAsset(lastAsset);
                }
                obj.cached = true;
                _arrayLastAsset[cacheIndex] = obj;

                if (null != attachment.GetComponent<Bones2D.SpriteFrame>())
                {
                    _model.ChangeSpriteFrame(dbSlotName, obj.texture, null);
                }
                else
                {
                    _model.ChangeSpriteMesh(dbSlotName, obj.texture, null);
                }
                attachment.GetComponent<MeshRenderer>().enabled = true;
            }

            if (null != callback)
            {
                callback(index);
            }
        }, (obj) =>
        {
            // On a failed load the slot is hidden, and the callback still fires so a waiting chain
            // goes on.
            attachment.GetComponent<MeshRenderer>().enabled = false;
            if (null != callback)
            {
                callback(index);
            }
        });
    }

    public void HideCloth()
    {
        for (int slotIndex = 0; slotIndex < _arraySlotName.Length; slotIndex++)
        {
            string item = _arraySlotName[slotIndex];

            var attachment = _model.GetAttachmentByName(item);
            attachment.GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
