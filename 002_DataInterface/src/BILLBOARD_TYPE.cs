/// <summary>
/// Billboard orientation modes: face the view, or turn about Y or X only.
/// </summary>
public enum BILLBOARD_TYPE
{
    ORIENTED_VIEWPOINT,
    SURROUND_Y_AXIS_ONLY,
    SURROUND_X_AXIS_ONLY,
}
