/*
 * Dresses and makes up one role model from saved role data. On Awake it indexes the ModelCloth
 * components on the same object by cloth type and hands them the armature and role. Init applies
 * makeup, whose texture loads report nothing back, then loads the five clothing types one after
 * another and calls back when the last finishes. Makeup textures come from paths built from role,
 * part name and index, and every makeup swap goes through ReplacePartForBones2D.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelHandler : BaseModelHandler
{
    public enum CLOTH_TYPE
    {
        NONE,
        TOP,
        BOTTOM,
        HEADWEAR,
        SHOE,
        BRACELET,
    }

    public GameManager.RoleType _roleType;
    /// <summary>
    /// Filled in Awake; a type with no component is simply absent.
    /// </summary>
    Dictionary<CLOTH_TYPE, ModelCloth> _dicCloth = new Dictionary<CLOTH_TYPE, ModelCloth>();

    /// <summary>
    /// _model and _roleType are read here, so they must already be set on the component; two
    /// ModelCloth components with the same _clothType make Dictionary.Add throw.
    /// </summary>
    private void Awake()
    {
        _dicCloth.Clear();
        var clothArray = GetComponents<ModelCloth>();
        foreach (var item in clothArray)
        {
            item.Model = _model;
            item.RoleType = _roleType;
            _dicCloth.Add(item._clothType, item);
        }
    }

    /// <summary>
    /// Replaces the base Init, so there is no 0.1 s delay; the callback follows the clothing chain
    /// only, not the makeup loads.
    /// </summary>
    public override void Init(CallbackType.CallbackV callback = null)
    {
        InitDefaultMakeup();
        InitDefaultDressup(callback);
    }

    /// <summary>
    /// Reads this model's role entry from GameManager's saved data.
    /// </summary>
    int GetRoleDataValue(GameManager.ROLE_DATA roleData)
    {
        return GameManager.Instance.GetDataValue(_roleType, roleData);
    }

    /// <summary>
    /// Reads the saved index of each clothing type for this role and applies them through
    /// InitDressup.
    /// </summary>
    public void InitDefaultDressup(CallbackType.CallbackV callback = null)
    {
        InitDressup(GetRoleDataValue(GameManager.ROLE_DATA.TOP), 
            GetRoleDataValue(GameManager.ROLE_DATA.BOTTOM), 
            GetRoleDataValue(GameManager.ROLE_DATA.HEADWEAR), 
            GetRoleDataValue(GameManager.ROLE_DATA.SHOE), 
            GetRoleDataValue(GameManager.ROLE_DATA.BRACELET), 
            callback);
    }

    /// <summary>
    /// Each type starts only when the previous one calls back, so the callback runs after the
    /// bracelet step; the index values passed along are not used.
    /// </summary>
    public void InitDressup(int top, int bottom, int headwear, int shoe, int bracelet, CallbackType.CallbackV callback = null)
    {
        UpdateCloth(CLOTH_TYPE.TOP, top, (indexTop)=> 
        {
            UpdateCloth(CLOTH_TYPE.BOTTOM, bottom, (indexBottom) =>
            {
                UpdateCloth(CLOTH_TYPE.HEADWEAR, headwear, (indexHeadwear) =>
                {
                    UpdateCloth(CLOTH_TYPE.SHOE, shoe, (indexShoe) =>
                    {
                        UpdateCloth(CLOTH_TYPE.BRACELET, bracelet, (indexBracelet) =>
                        {
                            if (null != callback)
                            {
                                callback();
                            }
                        });
                    });
                });
            });
        });
    }

    public void DoDefaultAnim()
    {
        // Ballet plays huxi, any other role hiphop_huxi.
        string animationName = _roleType == GameManager.RoleType.Ballet ? "huxi" : "hiphop_huxi";
        PlayAnimation(animationName, null);
    }

    public void UpdateCloth(CLOTH_TYPE clothType, int index, CallbackType.CallbackI callback = null)
    {
        // A type with no cloth component, or a null entry, answers -1.
        if(!_dicCloth.ContainsKey(clothType) || null == _dicCloth[clothType])
        {
            if (null != callback)
            {
                callback(-1);
            }
            return;
        }
        // The component's own callback then reports the index it was given.
        _dicCloth[clothType].UpdateCloth(index, callback);
    }

    /// <summary>
    /// Reads the saved index of each makeup part for this role and applies them through InitMakeup.
    /// </summary>
    public void InitDefaultMakeup()
    {
        InitMakeup(GetRoleDataValue(GameManager.ROLE_DATA.HAIR),
        GetRoleDataValue(GameManager.ROLE_DATA.EYESHADOW),
        GetRoleDataValue(GameManager.ROLE_DATA.EYEBROW),
        GetRoleDataValue(GameManager.ROLE_DATA.EYELASH),
        GetRoleDataValue(GameManager.ROLE_DATA.BLUSHER),
        GetRoleDataValue(GameManager.ROLE_DATA.LIP));
    }

    /// <summary>
    /// hair packs two numbers: 305 gives hair type 3 and color 5.
    /// </summary>
    public void InitMakeup(int hair, int eyeshadow, int eyebrow, int eyelash, int blusher, int lip)
    {
        ReplaceHair(hair / 100, hair % 100);
        ReplaceEyeshadow(eyeshadow);
        ReplaceEyebrow(eyebrow);
        ReplaceEyelash(eyelash);
        ReplaceBlusher(blusher);
        ReplaceLip(lip);
    }

    /// <summary>
    /// Ballet has a single hair slot. Other roles fill four slots, each from
    /// Model/&lt;role&gt;/Makeup/&lt;slot&gt;/&lt;type&gt;/&lt;color&gt;.png; for hair 405, slot
    /// hair loads color 0 while the others load color 5, and for types 1 and 3 slot hair_d loads
    /// color 0.
    /// </summary>
    void ReplaceHair(int typeIndex, int colorIndex)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string makeupName = "hair";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}/{3}.png", roleName, makeupName, typeIndex, colorIndex);
            ReplacePartForBones2D(url, _model, makeupName, ResManager.AssetPath.StreamingAssets);
        }
        else
        {
            string[] arrayMakeupName = new string[] { "hair", "hair_d", "hair_l", "hair_r" };
            for (int index = 0; index < arrayMakeupName.Length; index++)
            {
                string makeupName = arrayMakeupName[index];

                int finalColorIndex = colorIndex;
                //顶部为长发时没有黑发
                if(index == 0 && typeIndex == 4)
                {
                    finalColorIndex = 0;
                }
                //有高马尾时前面无黑发
                else if(index == 1)
                {
                    if (typeIndex == 1 || typeIndex == 3)
                    {
                        finalColorIndex = 0;
                    }
                }

                string url = string.Format("Model/{0}/Makeup/{1}/{2}/{3}.png", roleName, makeupName, typeIndex, finalColorIndex);
                ReplacePartForBones2D(url, _model, makeupName, ResManager.AssetPath.StreamingAssets);
            }
        }
    }

    /// <summary>
    /// Besides the main eyeshadow slot, the same index goes to the role's yanpi slots: two for
    /// Ballet, four for other roles.
    /// </summary>
    void ReplaceEyeshadow(int index)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string partName = "eyeshadow";
            // With Ballet and index 2 this is Model/Ballet/Makeup/eyeshadow/2.png.
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);

            ReplaceStreamingAssetsMakeup("yanpi_z", index, "yanpi_z");
            ReplaceStreamingAssetsMakeup("yanpi_y", index, "yanpi_y");
        }
        else
        {
            string partName = "eyeshadow_01";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);

            ReplaceStreamingAssetsMakeup("1_yanpi_l_01", index, "1_yanpi_l_01");
            ReplaceStreamingAssetsMakeup("1_yanpi_r_01", index, "1_yanpi_r_01");
            ReplaceStreamingAssetsMakeup("2_yanpi_l_01", index, "2_yanpi_l_01");
            ReplaceStreamingAssetsMakeup("2_yanpi_r_01", index, "2_yanpi_r_01");
        }
    }

    /// <summary>
    /// Both brow slots of a role take the same index.
    /// </summary>
    void ReplaceEyebrow(int index)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string[] arrayMakeupName = new string[] { "eyebrow_1", "eyebrow_2" };
            for (int subIndex = 0; subIndex < arrayMakeupName.Length; subIndex++)
            {
                string subPartName = arrayMakeupName[subIndex];
                string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, subPartName, index);
                ReplacePartForBones2D(url, _model, subPartName, ResManager.AssetPath.StreamingAssets);
            }
        }
        else
        {
            string[] arrayMakeupName = new string[] { "brow_l", "brow_r" };
            for (int subIndex = 0; subIndex < arrayMakeupName.Length; subIndex++)
            {
                string subPartName = arrayMakeupName[subIndex];
                string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, subPartName, index);
                ReplacePartForBones2D(url, _model, subPartName, ResManager.AssetPath.StreamingAssets);
            }
        }
    }

    /// <summary>
    /// Both branches build the same path, Model/&lt;role&gt;/Makeup/eyelash/&lt;index&gt;.png.
    /// </summary>
    void ReplaceEyelash(int index)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string partName = "eyelash";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);
        }
        else
        {
            string partName = "eyelash";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);
        }
    }

    void ReplaceBlusher(int index)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string partName = "blush";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);
        }
        else
        {
            string partName = "blusher_01";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);
        }
    }

    /// <summary>
    /// Ballet has one lip slot; other roles apply the index to two mouth slots.
    /// </summary>
    void ReplaceLip(int index)
    {
        string roleName = _roleType.ToString();
        if (_roleType == GameManager.RoleType.Ballet)
        {
            string partName = "lip";
            string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, index);
            ReplacePartForBones2D(url, _model, partName, ResManager.AssetPath.StreamingAssets);
        }
        else
        {
            string[] arrayMakeupName = new string[] { "mouth_1_01", "mouth_2_01" };
            for (int subIndex = 0; subIndex < arrayMakeupName.Length; subIndex++)
            {
                string subPartName = arrayMakeupName[subIndex];
                string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, subPartName, index);
                ReplacePartForBones2D(url, _model, subPartName, ResManager.AssetPath.StreamingAssets);
            }
        }
    }

    /// <summary>
    /// partName picks the folder and dbSlotName the slot, so a texture from one part's folder can
    /// go into another slot; every caller here passes the same name for both.
    /// </summary>
    void ReplaceStreamingAssetsMakeup(string partName, int partIndex, string dbSlotName)
    {
        string roleName = _roleType.ToString();
        string url = string.Format("Model/{0}/Makeup/{1}/{2}.png", roleName, partName, partIndex);
        ReplacePartForBones2D(url, _model, dbSlotName, ResManager.AssetPath.StreamingAssets);
    }

    /// <summary>
    /// Loads tmp_&lt;role&gt;_&lt;part&gt;.png from persistent data, not streaming assets, into the
    /// given slot.
    /// </summary>
    void ReplacePersistentDataMakeup(string partName, string dbSlotName)
    {
        string roleName = _roleType.ToString();
        string url = string.Format("tmp_{0}_{1}.png", roleName, partName);
        ReplacePartForBones2D(url, _model, dbSlotName, ResManager.AssetPath.PersistentData);
    }

    /// <summary>
    /// The attachment is fetched before the load so both handlers can use it. A loaded texture is
    /// marked cached and swapped in through ChangeSpriteFrame when the attachment has a
    /// SpriteFrame, otherwise through ChangeSpriteMesh, and the renderer is switched on; a result
    /// without a texture changes nothing. A failed load hides the slot. There is no callback, so
    /// callers cannot wait for it.
    /// </summary>
    private void ReplacePartForBones2D(string url, Bones2D.Armature armature, string spriteFrameName, ResManager.AssetPath assetPath)
    {
        var attachment = armature.GetAttachmentByName(spriteFrameName);
        ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Texture2D, assetPath), (obj) =>
        {
            if (null != obj.texture)
            {
                obj.cached = true;
                if (null != attachment.GetComponent<Bones2D.SpriteFrame>())
                {
                    armature.ChangeSpriteFrame(spriteFrameName, obj.texture, null);
                }
                else
                {
                    armature.ChangeSpriteMesh(spriteFrameName, obj.texture, null);
                }
                attachment.GetComponent<MeshRenderer>().enabled = true;
            }
        }, (obj) =>
        {
            attachment.GetComponent<MeshRenderer>().enabled = false;
        });
    }
}
