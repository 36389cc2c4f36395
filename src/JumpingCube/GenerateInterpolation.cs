/*
 * Inspector button that fills each gap between consecutive children of targetTransform with num
 * evenly spaced prefab copies under parentTransform, after clearing whatever parentTransform held.
 */
using UnityEngine;

namespace JumpingCube
{
    public class GenerateInterpolation : MonoBehaviour
    {
        public Transform targetTransform;
        public Transform parentTransform;
        public GameObject prefab;
        public PlayerSetting playerSetting;
        [Range(1, 2)]
        public int num = 1;

        [BitStrap.Button]
        public void Generate()
        {
            Utility.ClearChildTransform(parentTransform);

            // With fewer than two children there is no gap to fill, so the cleared parent stays
            // empty.
            if (targetTransform.childCount < 2)
            {
                return;
            }

            int index = 0;
            for(int i=0; i<targetTransform.childCount - 1; i++)
            {
                float posX1 = targetTransform.GetChild(i).localPosition.x;
                float posX2 = targetTransform.GetChild(i + 1).localPosition.x;
                // Splits the gap into num + 1 steps: posX1 10, posX2 16 and num 2 give a delta of
                // 2 and copies at 12 and 14, while num 1 gives the midpoint. Gaps follow child
                // order, not x order.
                float delta = (posX2 - posX1) / (num + 1);
                for(int iGenerate = 0; iGenerate < num; iGenerate++ )
                {
                    GameObject go = GameObject.Instantiate(prefab, parentTransform);
                    go.transform.localPosition = new Vector3(posX1 + delta * (iGenerate + 1), 0, 0);
                    // The name holds a running index and x / speed, the time at which the player
                    // reaches that x.
                    go.name = index + ":" + (go.transform.localPosition.x / playerSetting.speed);
                    index++;
                }
            }
        }
    }
}
