// Stand-in for PoolManager's SpawnPool (namespace PathologicalGames): a pool of instances of prefabs
// found by name. A prefab is Resources/Pool/<name> (a placeholder prefab when the repo has none, see
// UnityEngine/Placeholder.cs). Spawn reuses a despawned instance of the prefab when one is free;
// Despawn hides the instance and gives it back (after a delay, or under a given parent).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        // Every instance made, with the name of its prefab, and the despawned ones free for reuse.
        readonly Dictionary<Transform, string> instances = new Dictionary<Transform, string>();
        readonly List<Transform> free = new List<Transform>();

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, transform);
        }

        public Transform Spawn(string prefabName, Transform parent)
        {
            free.RemoveAll(t => t == null);
            Transform instance = free.Find(t => instances[t] == prefabName);
            if (instance != null)
            {
                free.Remove(instance);
                instance.SetParent(parent, false);
            }
            else
            {
                instance = Instantiate(Resources.Load<GameObject>("Pool/" + prefabName), parent).transform;
                instance.name = prefabName;
                instances[instance] = prefabName;
            }
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null || free.Contains(instance)) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(parent, false);
            free.Add(instance);
        }

        public void DespawnAll()
        {
            foreach (Transform instance in new List<Transform>(instances.Keys)) Despawn(instance);
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }
    }
}
