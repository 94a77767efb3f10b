// Stand-in for PoolManager (PathologicalGames): a pool that spawns instances by prefab name and takes them back.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        // The pool's prefabs, found by name; a name with no prefab here spawns a blank object (RectTransform, ParticleSystem).
        public List<GameObject> prefabs = new List<GameObject>();

        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();
        readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();

        public Transform Spawn(string prefabName, Transform parent)
        {
            List<Transform> free;
            Transform inst = null;
            if (despawned.TryGetValue(prefabName, out free))
            {
                free.RemoveAll(t => t == null);
                if (free.Count > 0) { inst = free[free.Count - 1]; free.RemoveAt(free.Count - 1); }
            }
            if (inst == null) inst = Create(prefabName, parent);
            inst.parent = parent;
            spawned[inst] = prefabName;
            inst.gameObject.SetActive(true);
            return inst;
        }

        Transform Create(string prefabName, Transform parent)
        {
            GameObject prefab = prefabs.Find(p => p != null && p.name == prefabName);
            GameObject go;
            if (prefab != null)
            {
                go = Instantiate(prefab);
                go.name = prefabName;
            }
            else
            {
                go = new GameObject(prefabName);
                go.AddComponent<RectTransform>(); // the game moves UI effects through their RectTransform
                go.AddComponent<ParticleSystem>();
            }
            return go.transform;
        }

        public void Despawn(Transform instance)
        {
            string prefabName;
            if (instance == null || !spawned.TryGetValue(instance, out prefabName)) return;
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            List<Transform> free;
            if (!despawned.TryGetValue(prefabName, out free)) despawned[prefabName] = free = new List<Transform>();
            free.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }
    }
}
