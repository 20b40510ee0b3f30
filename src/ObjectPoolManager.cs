/*
 * Keeps two pools of inactive prefab instances, indexed by HEAD_POOL and SKULL_POOL, and hands
 * them out on request. Awake fills each pool with ten instances. GetItem moves an object from the
 * idle list to the active list, adding five new instances when the idle list is empty, and
 * ReturnToPool moves it back. All state is static, so every static call works through the single
 * scene instance that Awake records, which also supplies the prefabs. UpdateHeadModels rewrites
 * the mesh, material and flags of every head, whether active or idle, and stores them so that
 * heads created later match.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. AddToPool reads poolPrefabs through it, so no static method may run before
    /// Awake has.
    /// </summary>
    private static ObjectPoolManager instance;
    public static int HEAD_POOL = 0, SKULL_POOL = 1;
    public static int POOL_COUNT = 2;
    public GameObject[] poolPrefabs;
    /// <summary>
    /// A running per-pool count, used only to give each new instance a unique name suffix. For
    /// example, the third head created is named after its prefab with "_pool_2" appended.
    /// </summary>
    private static int[] poolCounters = new int[POOL_COUNT];
    private static List<GameObject>[] activeObjects = new List<GameObject>[POOL_COUNT];
    private static List<GameObject>[] poolObjects = new List<GameObject>[POOL_COUNT];
    /// <summary>
    /// Zero means no head model has been applied yet, so AddToPool leaves new heads as the prefab
    /// built them.
    /// </summary>
    private static int currentHeadModelNumber = 0;
    private static Mesh meshForHead = null;
    private static Material matForHead = null;
    private static bool humanForHead = false, maleForHead = true;
    

    void Awake()
    {
        instance = this;
        for(int i = 0; i < POOL_COUNT; i++)
        {
            activeObjects[i] = new List<GameObject>();
            poolObjects[i] = new List<GameObject>();
            AddToPool(i, 10);
        }
    }

    public static GameObject GetOrInstantiate(int poolType, Vector3 position, Quaternion rotation)
    {
        GameObject obj = GetItem(poolType);
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    public static GameObject GetItem(int pool)
    {
        if(poolObjects[pool].Count == 0)
        {
            AddToPool(pool, 5);
        }
        // Taking from the end of the list means RemoveAt does not have to shift the remaining
        // elements.
        GameObject item = poolObjects[pool][poolObjects[pool].Count - 1];
        poolObjects[pool].RemoveAt(poolObjects[pool].Count - 1);
        activeObjects[pool].Add(item);
        return item;
    }

    public static void AddToPool(int pool, int count)
    {
        for(int i = 0; i < count; i++)
        {
            GameObject newObj = Instantiate(instance.poolPrefabs[pool], Vector3.zero, Quaternion.identity);
            newObj.name = instance.poolPrefabs[pool].name + "_pool_" + poolCounters[pool];
            poolCounters[pool]++;
            newObj.SetActive(false);
            poolObjects[pool].Add(newObj);
            if(pool == HEAD_POOL && currentHeadModelNumber != 0)
            {
                GameObject meshObj = newObj.GetComponent<HeadPrefab>().headMesh.gameObject;
                meshObj.GetComponent<MeshFilter>().sharedMesh = meshForHead;
                meshObj.GetComponent<MeshRenderer>().sharedMaterial = matForHead;
                newObj.GetComponent<HeadPrefab>().human = humanForHead;
                newObj.GetComponent<HeadPrefab>().male = maleForHead;
            }
        }
    }

    public static void ReturnToPool(GameObject item, int pool)
    {
        item.SetActive(false);
        activeObjects[pool].Remove(item);
        poolObjects[pool].Add(item);
    }
    
    public static void UpdateHeadModels(int headNumber, Mesh mesh, Material mat, bool male, bool human)
    {
        // A repeated call with the same head number returns here, even if the mesh or material
        // passed in differ.
        if(headNumber == currentHeadModelNumber)
            return;
        currentHeadModelNumber = headNumber;
        Mesh oldMesh = meshForHead;
        meshForHead = mesh;
        matForHead = mat;
        maleForHead = male;
        humanForHead = human;
        for(int i = 0; i < activeObjects[HEAD_POOL].Count; i++)
        {
            GameObject meshObj = activeObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().headMesh.gameObject;
            meshObj.GetComponent<MeshFilter>().sharedMesh = mesh;
            meshObj.GetComponent<MeshRenderer>().sharedMaterial = mat;
            activeObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().human = human;
            activeObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().male = male;
        }
        for(int i = 0; i < poolObjects[HEAD_POOL].Count; i++)
        {
            GameObject meshObj = poolObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().headMesh.gameObject;
            meshObj.GetComponent<MeshFilter>().sharedMesh = mesh;
            meshObj.GetComponent<MeshRenderer>().sharedMaterial = mat;
            poolObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().human = human;
            poolObjects[HEAD_POOL][i].GetComponent<HeadPrefab>().male = male;
        }
        // The replaced mesh is destroyed only after every head, active and idle, has been pointed
        // at the new shared mesh.
        if(oldMesh != null)
            Destroy(oldMesh);
    }
}
