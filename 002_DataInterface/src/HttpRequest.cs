/*
 * Declares callback delegates for HTTP responses, text input, hero movement and model taps, along
 * with a serializable timed trigger node, the trigger kinds and the touch interfaces for models.
 */
using UnityEngine;
using System;

public delegate void HttpResponse(string responseText);
public delegate void InputHandle(string inputText);

public delegate void HeroMoveEndHandler();

public delegate void TapModelEventHandle(ModelTouch model);

[Serializable]
public struct TriggerNode
{
    public float delayTime;
    public TriggerType trigger;
}

public enum TriggerType
{
    Jump,
    Eat,
    JumpEnd,
    // Trigger types the tutorial sends with eMsgCommonTriggerInfoRequest (28 names the role).
    TRIGGER_TYPE_NONE = 0,
    TRIGGER_TYPE_EXTRA = 3,
    MILLION_TERRITORY_1 = 4,
}
public interface IModelTouch
{
    void TouchedModel();
}

public interface IModelTouchEx
{
    void TouchBegan(Vector2 screenPosition);
    void TouchMoved(Vector2 screenPosition);
    void TouchEnd(Vector2 screenPosition);
}
