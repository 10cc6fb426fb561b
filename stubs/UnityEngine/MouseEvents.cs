// Stands in for the Unity engine: the OnMouse* messages, sent each frame before Update to the
// object whose collider is under the cursor as Camera.main sees it.
namespace UnityEngine
{
    public static partial class Host
    {
        private static GameObject s_mouseOver;
        private static GameObject s_mousePressed;

        private static void SendMouseEvents()
        {
            GameObject over = null;
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera && Physics.Raycast(ScreenPointRay(camera, Input.mousePosition), out hit, float.PositiveInfinity, ~(1 << 2))) {
                over = hit.collider.gameObject;
            }
            if (s_mouseOver != over) {
                if (s_mouseOver) {
                    s_mouseOver.SendEngineMessage("OnMouseExit", null);
                }
                if (over) {
                    over.SendEngineMessage("OnMouseEnter", null);
                }
                s_mouseOver = over;
            }
            if (over) {
                over.SendEngineMessage("OnMouseOver", null);
                if (Input.GetMouseButtonDown(0)) {
                    s_mousePressed = over;
                    over.SendEngineMessage("OnMouseDown", null);
                }
            }
            if (Input.GetMouseButtonUp(0) && s_mousePressed) {
                // Up goes to the object pressed; UpAsButton only when released over it.
                GameObject pressed = s_mousePressed;
                s_mousePressed = null;
                pressed.SendEngineMessage("OnMouseUp", null);
                if (pressed == over) {
                    pressed.SendEngineMessage("OnMouseUpAsButton", null);
                }
            }
        }

        /// <summary>The ray from the camera through a screen point (pixels, origin bottom left).</summary>
        private static Ray ScreenPointRay(Camera camera, Vector3 screen)
        {
            float tanHalf = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (screen.x / Screen.width * 2f - 1f) * tanHalf * camera.aspect;
            float y = (screen.y / Screen.height * 2f - 1f) * tanHalf;
            Transform t = camera.transform;
            return new Ray(t.position, t.TransformDirection(new Vector3(x, y, 1f)));
        }

        private static void ResetMouseEvents()
        {
            s_mouseOver = null;
            s_mousePressed = null;
        }
    }
}
