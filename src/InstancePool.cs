/*
 * Pool that fills itself by cycling through several prefabs in turn. Each new instance is bound to
 * the pool and parented under the anchor, which defaults to this transform. When the pool is
 * empty, both getters create an item on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class InstancePool : Pool {
  public GameObject[] prefabs;
  int spawnedPrefabNum;
  int prefabCount;

  public override void Init(int size) {
    if (anchor == null) {
      anchor = transform;
    }

    poolItems.Capacity = size;

    prefabCount = prefabs.Length;
    for(int i = poolItems.Count; i < size; i++) {
      CreateItem();
    }

    InitItems();
  }

  public override void Init() {
    prefabCount = prefabs.Length;
    base.Init();
  }

  void CreateItem() {
    GameObject obj = Instantiate(prefabs[spawnedPrefabNum]);
    PoolItem poolItem = obj.GetComponent<PoolItem>();
    poolItem.Init(this);

    poolItems.Add(
      poolItem
    );

    obj.transform.parent = anchor;

    spawnedPrefabNum++;
    // The prefab index wraps, so prefabs A, B give A, B, A, B.
    if (spawnedPrefabNum >= prefabCount) {
      spawnedPrefabNum = 0;
    }
  }

  public override T GetRandomItem<T>() {
    if (poolItems.Count == 0) {
      CreateItem();
    }

    return base.GetRandomItem<T>();
  }

  public override T GetItem<T>(int slot) {
    if (poolItems.Count == 0) {
      CreateItem();
    }

    // A slot past the end is replaced by slot 0.
    if (poolItems.Count <= slot) {
      return poolItems.Pop(0) as T;
    }

    return poolItems.Pop(slot) as T;
  }
}
