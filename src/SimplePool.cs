using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    // The instances made from each prefab, and the running number for their names.
    static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
    static Dictionary<GameObject, int> nextId = new Dictionary<GameObject, int>();

    public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (!pools.ContainsKey(prefab))
        {
            pools[prefab] = new List<GameObject>();
            nextId[prefab] = 1;
        }
        List<GameObject> pool = pools[prefab];
        pool.RemoveAll(go => go == null);
        foreach (GameObject go in pool)
        {
            if (!go.activeSelf)
            {
                go.transform.position = pos;
                go.transform.rotation = rot;
                go.SetActive(true);
                return go;
            }
        }
        GameObject obj = Object.Instantiate(prefab, pos, rot);
        obj.name = prefab.name + " " + nextId[prefab]++;
        pool.Add(obj);
        return obj;
    }

    // Deactivates the object, which keeps it for reuse; one already inactive is left as it is.
    public static void Despawn(GameObject obj)
    {
        if (obj.activeSelf)
            obj.SetActive(false);
    }
}
