/*
 * Each frame casts two short rays rightward from points 0.45 below and above this object and logs
 * the first hit of each, using the ground contact filter from a PlayerSetting.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    [SerializeField]
    private JumpingCube.PlayerSetting setting;

    private Vector3[] checkPoints;
    private RaycastHit2D[] hits;

    // Start is called before the first frame update
    void Start()
    {
        checkPoints = new Vector3[]
        {
            new Vector3(0, -0.45f),
            new Vector3(0, 0.45f),
        };

        hits = new RaycastHit2D[2];
    }

    // Update is called once per frame
    void Update()
    {
        var pos = transform.position;
        for (int i = 0; i < checkPoints.Length; ++i)
        {
            // Non-allocating cast into the reused two-slot buffer, reaching 0.5 units; only
            // hits[0] is logged.
            int count = Physics2D.Raycast(pos + checkPoints[i], Vector2.right, setting.groundContactFilter, hits, 0.5f);
            if (count > 0)
            {
                Debug.LogFormat("[{0}] {1} {2} {3}", i, hits[0].transform, hits[0].normal, hits[0].point);
            }
        }
    }
}
