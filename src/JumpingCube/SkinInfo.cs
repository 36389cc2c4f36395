/*
 * Asset describing one skin: its name, price, preview and prefabs. Availability and the new flag
 * are looked up in PlayerData by skinName, so renaming a skin changes which saved state it reads.
 */
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "SkinInfo", menuName = "JumpingCube/SkinInfo")]
    public class SkinInfo : ScriptableObject
    {
        [Header("Info")]
        public string skinName;
        public int unlockRequire;
        public Sprite previewSprite;

        [Header("Prefabs")]
        public GameObject playerPrefab;

        public TailEffect tailEffect;
        public HitGroundEffect hitGroundEffect;

        public bool IsAvailable()
        {
            return PlayerData.IsSkinAvailable(skinName);
        }

        public bool IsNew()
        {
            return PlayerData.IsNewSkin(skinName);
        }
    }
}
