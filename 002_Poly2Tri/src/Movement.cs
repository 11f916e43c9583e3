using UnityEngine;
using static Poly2Mesh;

public class Movement : MonoBehaviour
{
    private const float minDist = 1;
    private const float maxDist = 1500;
    private float mouseSensitivityY = 8f;
    private float mouseSensitivityX = 6f;
    public float speed = 8;
    private Vector3 midpoint = new Vector3(0, 0, 0);
    private float cameraDistance = 10f; // So the script knows how far away the camera is from the center.
     
    void Update()
    {
        float scroll = 0;
        if(!MainManager.inst.showFileSelect)
        {
            //Check if the player is moving the camera farther from or closer to the center of the board, and move it.
            scroll = -Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // Zoom is multiplicative, so a scroll of 0.1 changes distance by 7.5% at any
                // range.
                cameraDistance *= 1 + scroll * 0.75f;
                // Distance is held between 1 and 1500.
                cameraDistance = Mathf.Max(minDist, Mathf.Min(cameraDistance, maxDist));
            }
        }
        
        float moveY = -Input.GetAxis("Mouse Y") * mouseSensitivityY;
        float moveX = Input.GetAxis("Mouse X") * mouseSensitivityX;
        // Scaled by frame time so rotation speed does not depend on frame rate.
        moveX *= 120 * Time.deltaTime;
        moveY *= 100 * Time.deltaTime;

        //Right mouse button pans, middle mouse button rotates.
        bool panning = Input.GetMouseButton(1);
        bool rotating = Input.GetMouseButton(2);

        //Pan the camera if the right mouse button is pressed or the middle mouse button with left shift.
        if (panning || (rotating && Input.GetKey(KeyCode.LeftShift)))
        {
            // Pan step grows with camera distance, so panning feels the same when zoomed in or
            // out.
            midpoint -= transform.right * moveX*cameraDistance*0.01f;
            midpoint += transform.up * moveY*cameraDistance*0.01f;
        }

        //Rotate the camera if the middle mouse button or alt is pressed
        else if (rotating || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (moveX != 0)
            {
                // Yaw is applied in world euler angles while pitch below is applied locally, so
                // the horizon stays level.
                Vector3 eulerRotation = transform.localRotation.eulerAngles;
                eulerRotation.y += moveX;
                transform.localRotation = Quaternion.Euler(eulerRotation);
            }

            if (moveY != 0)
            {
                transform.localRotation *= Quaternion.Euler(moveY, 0, 0);
            }
        }

        //After rotating, update the position of the camera.
        transform.position = midpoint - transform.forward * cameraDistance;
    }

    /// <summary>
    /// Recentres the orbit point on the objects; distance is kept, and the position updates next
    /// frame.
    /// </summary>
    internal void SetView(int x, int y, int z)
    {
        transform.rotation = Quaternion.Euler(x, y, z);
        midpoint = MainManager.inst.GetCenterOfObjects(); // Da je ob spremembi glav nase display v sredini
    }
}
