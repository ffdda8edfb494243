/// <summary>
/// Mouse event callback signatures for dfControl, carrying an integer tag or a Lua function name.
/// </summary>
public delegate void MouseEventBuidlingHandler(dfControl control, dfMouseEventArgs mouseEvent, int tag);
public delegate void MouseEventLuaHandler(dfControl control, dfMouseEventArgs mouseEvent, string luaFunc);
