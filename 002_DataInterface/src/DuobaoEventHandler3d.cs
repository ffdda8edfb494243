/*
 * Routes mouse input received by a dfControl on this GameObject to ClickHandler components on 3D
 * objects, found by raycasting from the camera tagged MainCamera. A press raycasts and remembers
 * the object that was hit. Moves mark the gesture as a drag. A release that was not a drag
 * raycasts again and reports a touch to the pressed object's handler. Every release then sends
 * MouseUp to that handler and clears the remembered object.
 */
using UnityEngine;

public class DuobaoEventHandler3d : MonoBehaviour
{
    /// <summary>
    /// Object hit on mouse down; it stays set until the next mouse up, which is the only place it
    /// is cleared.
    /// </summary>
    private GameObject objectMouseDown;
    private bool isDown;
    private bool isMoved;
    private Vector2 mouseStart;
    /// <summary>
    /// Horizontal distance in screen units a press must travel before it counts as a drag and
    /// suppresses the touch.
    /// </summary>
    private float isMoveThreshold = 15f;

    private Camera mainCamera;

    private void Start()
    {
        dfControl control = GetComponent<dfControl>();

        GameObject cameraRoot = GameObject.FindWithTag("MainCamera");
        if (cameraRoot != null) {
            this.mainCamera = cameraRoot.GetComponent<Camera>();
        }

        // GetComponent result is used without a check, so a dfControl must sit on the same
        // GameObject.
        control.MouseDown += _onMouseDown;
        control.MouseMove += _onMouseMove;
        control.MouseUp += _onMouseUp;
    }

    private void OnDestroy()
    {
        dfControl control = GetComponent<dfControl>();
        // Skips unsubscribing when the dfControl is gone, avoiding a null dereference.
        if (control == null) {
            return;
        }

        control.MouseDown -= _onMouseDown;
        control.MouseMove -= _onMouseMove;
        control.MouseUp -= _onMouseUp;
    }

    private void _onMouseMove(dfControl source, dfMouseEventArgs args)
    {
        if (isDown && !isMoved) {
            // Only the x axis is compared: a press at x=100 moved to x=116 gives 16 > 15 and
            // becomes a drag, while a purely vertical drag never does.
            if (Mathf.Abs(args.Position.x - this.mouseStart.x) > isMoveThreshold) {
                isMoved = true;
            }
        }
    }

    private void _onMouseDown(dfControl source, dfMouseEventArgs args)
    {
        isDown = true;
        isMoved = false;
        this.mouseStart = args.Position;

        if (this.mainCamera != null) {
            Ray ray = mainCamera.ScreenPointToRay(args.Position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                objectMouseDown = hit.transform.gameObject;

                // control may be null when the hit object has no dfControl.
                dfControl control = objectMouseDown.GetComponent<dfControl>();
                ClickHandler handler = objectMouseDown.GetComponent<ClickHandler>();

                if ( handler != null ) {
                    handler.MouseDown(control, args);
                }
            }
        }
    }

    private void _onMouseUp(dfControl source, dfMouseEventArgs args)
    {
        isDown = false;

        if (isMoved == false) {
            if (this.mainCamera != null) {
                Ray ray = mainCamera.ScreenPointToRay(args.Position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject objectMouseUp = hit.transform.gameObject;
                    dfControl control = objectMouseUp.GetComponent<dfControl>();

                    // Touched goes to the handler of the pressed object, even if the release ray
                    // hit a different object; it receives that other object's control.
                    if (objectMouseDown != null) {
                        ClickHandler clickHandler = objectMouseDown.GetComponent<ClickHandler>();
                        if ( clickHandler != null ) {
                            clickHandler.Touched(control, args);

                        }
                    }
                }
            }
        }

        if ( objectMouseDown != null ) {
            ClickHandler clickHandler = objectMouseDown.GetComponent<ClickHandler>();
            if (clickHandler != null) {
                clickHandler.MouseUp(source, args);
            }

            objectMouseDown = null;
        }
    }

}
