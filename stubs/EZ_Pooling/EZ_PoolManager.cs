// Stand-in for the EZ_Pooling pool manager (no pool here: each spawn is a new instance).
using UnityEngine;

namespace EZ_Pooling
{
    public static class EZ_PoolManager
    {
        public static Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Object.Instantiate(prefab, pos, rot);
        }
    }
}
