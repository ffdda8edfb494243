/*
 * Keeps a static stack of open views so that only the top one is active. Pushing hides the current
 * top. Popping destroys the top, reactivates the view beneath it and runs that view's stored
 * callback. CreateView loads a prefab by name, instantiates it and pushes it; DestroyView pops and
 * then unloads unused assets. FightPower.changeView is called on every push and every non-empty
 * pop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// View迭代控制
/// </summary>
public class ViewController : MonoBehaviour
{
    public delegate void Reactive();

    private static Stack<ViewProperty> viewStack = new Stack<ViewProperty>();
    private static int stackLength = 0;
    /// <summary>
    /// Pairs a view object with the callback to run when that view becomes the top again after the
    /// view above it is popped.
    /// </summary>
    private class ViewProperty
    {
        public GameObject view;
        public Reactive reactive;

        public ViewProperty(GameObject v, Reactive r)
        {
            view = v;
            reactive = r;
        }
    }
    /// <summary>
    /// 创建新的界面，下沉当前界面
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="r">返回上一级时的回调操作</param>
    
    public static void pushStack(GameObject go, Reactive r = null)
    {
        // Only the previous top is hidden here; deeper entries were already hidden when they were
        // covered.
        if (ViewController.viewStack.Count != 0)
        {
            ViewController.viewStack.Peek().view.SetActive(false);
        }
        FightPower.changeView();
        ViewProperty viewProperty = new ViewProperty(go, r);
        viewStack.Push(viewProperty);
    }

    /// <summary>
    /// 点击返回时的响应事件，弹出最上层的View，最下层的View激活
    /// </summary>
    private static void popStack()
    {
        if (viewStack.Count == 0)
        {
            return;
        }

        ViewProperty viewProperty = viewStack.Pop();
        if(viewProperty.view != null)
        {
            // Skipped when the object was already destroyed elsewhere, since Unity's overloaded
            // null check is true for destroyed objects.
            Object.Destroy(viewProperty.view);
        }


        FightPower.changeView();

        if (ViewController.viewStack.Count == 0)
        {
            return;
        }

        ViewProperty last = viewStack.Peek();
        last.view.SetActive(true);
        // The main view gets its two hot-dot indicators refreshed each time it is uncovered.
        if (last.view.name == "MainView")
        {
            MainUIHandle.MeriHotDot();
            MainUIHandle.MainHotDot();
        }

        // The callback stored with the revealed view runs, not the popped one's, so the r passed
        // to pushStack fires when the view pushed after it is closed.
        if (last.reactive != null)
        {
            last.reactive();
        }
    }

    /// <summary>
    /// 创建视图
    /// </summary>
    /// <param name="name">View名称</param>
    /// <param name="r">回调函数</param>
	/// <returns></returns>
    public static GameObject CreateView(string name, Reactive r = null)
    {
        Object prefab = ResourceManager.Instance.LoadResource(name);
        GameObject go = Object.Instantiate(prefab) as GameObject;
        prefab = null;
        pushStack(go, r);
        return go;
    }
    /// <summary>
    /// 清除完成的试图栈
    /// </summary>
    public static void ClearStack()
    {
        // Empties the stack without destroying or hiding any of the views it held.
        viewStack.Clear();
    }

    public static void DestroyView()
    {
        popStack();

        Resources.UnloadUnusedAssets();
        EquipMainUIHandler.DestroyInstance();
    }
}
