/*
 * Declares the event handler signatures the dfControl UI uses, each tagged with a dfEventCategory
 * name. It also declares the interfaces that UI code works through: hosting child controls,
 * loading resources and looking up strings by key, rendering several batches at once, reading
 * touches, binding data, reading keys, axes and mouse buttons, and polling a value for change.
 * Nothing here has a body, so all behaviour comes from the implementing classes.
 */
using System.Collections.Generic;

[dfEventCategory("Focus")]
public delegate void FocusEventHandler(dfControl control, dfFocusEventArgs args);

[dfEventCategory("Keyboard Input")]
public delegate void KeyPressHandler(dfControl control, dfKeyEventArgs keyEvent);

[dfEventCategory("Mouse Input")]
public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);

/// <summary>
/// The generic handlers pass the new value typed as T. PropertyChangedEventHandler names the
/// dfControl that changed, while ValueChangedEventHandler gives only an object sender.
/// </summary>
[dfEventCategory("Properties")]
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

[dfEventCategory("Animation Events")]
public delegate void TweenNotification(dfTweenPlayableBase sender);

[dfEventCategory("Properties")]
public delegate void ValueChangedEventHandler<T>(object sender, T value);

public interface IDFControlHost
{
    T AddControl<T>() where T : dfControl;
    dfControl AddControl(System.Type controlType);
    void AddControl(dfControl child);
    dfControl AddPrefab(UnityEngine.GameObject prefab);
}

public interface IDFGetResource
{
    UnityEngine.Object LoadResourceAtPath(string path);
    string GetStr(string key);
    void ShowInputTextView(dfTextbox control);
}

public interface IDFMultiRender
{
    dfList<dfRenderData> RenderMultiple();
}

public interface IDFTouchInputSource
{
    int TouchCount { get; }
    IList<dfTouchInfo> Touches { get; }
    void Update();
    dfTouchInfo GetTouch(int index);
}

public interface IDataBindingComponent
{
    void Bind();
    void Unbind();
}

public interface IInputAdapter
{
    bool GetKeyDown(UnityEngine.KeyCode key);
    bool GetKeyUp(UnityEngine.KeyCode key);
    float GetAxis(string axisName);
    UnityEngine.Vector2 GetMousePosition();
    bool GetMouseButton(int button);
    bool GetMouseButtonDown(int button);
    bool GetMouseButtonUp(int button);
}

public interface IObservableValue
{
    object Value { get; }
    bool HasChanged { get; }
}
