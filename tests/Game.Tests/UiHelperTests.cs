using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules the screens and the fight rest on in the game's own helpers: list order, the loading
// screen's progress, pooled objects, and the weak singletons.
[Collection("UnityPlayer")]
public class UiHelperTests
{
    [Fact]
    public void InsertSortOrdersAscendingAndKeepsEqualsInPlace()
    {
        var list = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(3, "a"), new KeyValuePair<int, string>(1, "b"),
            new KeyValuePair<int, string>(2, "c"), new KeyValuePair<int, string>(1, "d"),
            new KeyValuePair<int, string>(3, "e"), new KeyValuePair<int, string>(0, "f"),
        };
        list.InsertSort((x, y) => x.Key - y.Key);
        Assert.Equal(new[] { "f", "b", "d", "c", "a", "e" }, list.ConvertAll(p => p.Value).ToArray());

        var empty = new List<int>();
        empty.InsertSort((x, y) => x - y);
        Assert.Empty(empty);
    }

    [Fact]
    public void ResourceLoaderRunsItsQueueInOrderOverFramesAndReportsProgressUpToOne()
    {
        ResourceLoader loader = ResourceLoader.Instance;
        Assert.False(loader.StartLoad());

        var ran = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            int n = i;
            loader.AddToLoadTask(() => ran.Add(n));
        }
        var progress = new List<float>();
        ResourceLoader.LoadingProcessEventHandler handler = p => progress.Add(p);

        Assert.True(loader.StartLoad());
        // Nothing runs before the caller has subscribed.
        Assert.Empty(ran);
        loader.LoadingProcess += handler;
        for (int frame = 0; frame < 10; frame++)
        {
            Player.RunFrame();
        }
        loader.LoadingProcess -= handler;

        Assert.Equal(new[] { 0, 1, 2, 3 }, ran.ToArray());
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, progress.ToArray());
        // The queue is spent: the next scene load has nothing to wait for.
        Assert.False(loader.StartLoad());
    }

    [Fact]
    public void PoolManagerReusesRecycledInstancesPerPrefab()
    {
        PoolManager pool = PoolManager.Instance;
        pool.ClearAllPooledObject();
        var prefabA = new GameObject("A");
        var prefabB = new GameObject("B");

        GameObject a1 = pool.GetPooledObject(prefabA);
        GameObject a2 = pool.GetPooledObject(prefabA);
        Assert.NotSame(a1, a2);
        Assert.NotSame(prefabA, a1);

        pool.RecyclePooledObject(a1);
        Assert.False(a1.activeSelf);
        // Another prefab does not get A's idle instance.
        GameObject b1 = pool.GetPooledObject(prefabB);
        Assert.NotSame(a1, b1);
        GameObject again = pool.GetPooledObject(prefabA, true);
        Assert.Same(a1, again);
        Assert.True(again.activeSelf);

        // Dynamic objects (effects) go back at a wave change; the others stay in use.
        pool.RemoveDynamicGameObject();
        Assert.False(a1.activeSelf);
        Assert.True(a2.activeSelf);
        Assert.Same(a1, pool.GetPooledObject(prefabA));

        // An object the pool did not give out is destroyed instead of pooled.
        var stranger = new GameObject("stranger");
        pool.RecyclePooledObject(stranger);
        Player.RunFrame();
        Assert.True(stranger == null);

        // After a clean the idle instances are gone and new ones are made.
        pool.RecyclePooledObject(a2);
        pool.CleanPool();
        Player.RunFrame();
        Assert.True(a2 == null);
        Assert.NotSame(a2, pool.GetPooledObject(prefabA));
        pool.ClearAllPooledObject();
    }

    [Fact]
    public void WeakReferenceToOriginGivesTheDefaultOnceTheObjectIsDestroyed()
    {
        var go = new GameObject("screen");
        var wr = new WeakReference(go);
        Assert.Same(go, wr.ToOrigin<GameObject>());
        UnityEngine.Object.Destroy(go);
        Player.RunFrame();
        Assert.Null(wr.ToOrigin<GameObject>());
        var fallback = new GameObject("fallback");
        Assert.Same(fallback, wr.ToOrigin(fallback));
        Assert.Null(((WeakReference)null).ToOrigin<GameObject>());
    }
}
