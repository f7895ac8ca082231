/*
 * Controls the main camera with the mouse. The scroll wheel changes field of view within 42 to 58.
 * Holding the middle button pans, and holding the right button orbits a look-at point. Both drags
 * measure mouse movement from the press point against the pose saved at the press. The two helpers
 * are inverses that convert between the camera position and a point CameraRadius ahead of it.
 */
using UnityEngine;


public class CameraController : MonoBehaviour
{
    private readonly float minFov = 42;
    private readonly float maxFov = 58;
    public readonly float InitialFov = 50;
    private readonly float ZoomSensitivity = 15f;//滚轮变焦灵敏度
    private readonly float TranslateSensitivity = 0.01f;//摄像机平移灵敏度
    private readonly float TurnSensitivity = 0.06f;//摄像机旋转灵敏度

    private Vector2 MouseDownPoint = new Vector2();//鼠标按下的点


    private readonly float MaxOffsetX = 16;
    private readonly float MaxOffsetY = 1;


    private readonly float CameraRadius = 16; //摄像机视角半径

    private Vector3 CameraInitPosition = new Vector3();//摄像机原位置
    private Vector3 CameraPresentPosition = new Vector3();//摄像机现位置
    private Vector3 CameraLookAtPosition = new Vector3(0.6f,4,0);//摄像机注视点
    /// <summary>
    /// Assigned from a Vector3, so only pitch (x) and yaw (y) are kept.
    /// </summary>
    private Vector2 CameraPresentAngle = new Vector3();//摄像机角度

    void Start()
    {
        CameraInitPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
        CameraLookAtPosition = GetCameraLookAtPosition(CameraInitPosition, Camera.main.transform.localEulerAngles, CameraRadius);
    }

    //获得 CameraPosition位置与角度为CameraAngle的摄像机注视点的坐标
    private Vector3 GetCameraLookAtPosition(Vector3 CameraPosition, Vector3 CameraAngle, float Radius)
    {
        // Angles are in degrees and converted to radians by /180*PI. With yaw 0 and pitch 0, the
        // point lies Radius units along +z.
        float _x = CameraPosition.x + Radius * Mathf.Sin(CameraAngle.y / 180 * Mathf.PI);
        float _y = CameraPosition.y - Radius * Mathf.Sin(CameraAngle.x / 180 * Mathf.PI);
        float _z = CameraPosition.z + Radius * Mathf.Cos(CameraAngle.y / 180 * Mathf.PI) * Mathf.Cos(CameraAngle.x / 180 * Mathf.PI);
        return new Vector3(_x, _y, _z);
    }

    //获得 CameraLookAtPosition位置与角度为CameraAngle的摄像机的坐标
    private Vector3 GetCameraPosition(Vector3 CameraLookAtPosition, Vector3 CameraAngle, float Radius)
    {
        // Subtracts exactly the offsets GetCameraLookAtPosition adds, so for the same angle and
        // radius each one undoes the other.
        float _x = CameraLookAtPosition.x -  Radius * Mathf.Sin(CameraAngle.y / 180 * Mathf.PI);
        float _y = CameraLookAtPosition.y + Radius * Mathf.Sin(CameraAngle.x / 180 * Mathf.PI);
        float _z = CameraLookAtPosition.z - Radius * Mathf.Cos(CameraAngle.y / 180 * Mathf.PI) * Mathf.Cos(CameraAngle.x / 180 * Mathf.PI);
        return new Vector3(_x, _y, _z);
    }

    void Update()
    {
        #region 滚轮缩放
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // A positive axis lowers the field of view. At 50 with an axis value of 0.1, it
            // becomes 50 - 0.1*15 = 48.5.
            float fov = Camera.main.fieldOfView - Input.GetAxis("Mouse ScrollWheel") * ZoomSensitivity;
            Camera.main.fieldOfView = Mathf.Clamp(fov, minFov, maxFov);
        }
        #endregion
        #region 鼠标中键移动
        if (Input.GetMouseButtonDown(2))
        {
            MouseDownPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);//记录鼠标按下的点
            CameraPresentPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
        }
        if (Input.GetMouseButton(2))
        {

            Transform cameraTransform = Camera.main.transform;
            Vector2 Vec = new Vector2(Input.mousePosition.x, Input.mousePosition.y);//当前鼠标的点
            float _Angle = cameraTransform.localEulerAngles.y / 180 * Mathf.PI;
            // The mouse delta is rotated by the camera's yaw and scaled by 0.01. At yaw 0, a 100
            // pixel drag to the right moves x by -1 and leaves z unchanged.
            float _x = CameraPresentPosition.x - ((Mathf.Cos(_Angle) * (Vec.x - MouseDownPoint.x) + Mathf.Sin(_Angle) * (Vec.y - MouseDownPoint.y)) * TranslateSensitivity);
            float _z = CameraPresentPosition.z - ((Mathf.Cos(_Angle) * (Vec.y - MouseDownPoint.y) - Mathf.Sin(_Angle) * (Vec.x - MouseDownPoint.x)) * TranslateSensitivity);
            // The limits are measured from the position at the press, so each drag moves the
            // camera at most 16 on x and 1 on z.
            float x = Mathf.Clamp(_x, CameraPresentPosition.x - MaxOffsetX, CameraPresentPosition.x + MaxOffsetX);
            float z = Mathf.Clamp(_z, CameraPresentPosition.z - MaxOffsetY, CameraPresentPosition.z + MaxOffsetY);
            cameraTransform.localPosition = new Vector3(x, cameraTransform.localPosition.y, z);

            CameraLookAtPosition = GetCameraLookAtPosition(cameraTransform.localPosition, cameraTransform.localEulerAngles, CameraRadius);


        }
        #endregion
        #region 鼠标右键旋转视角
        if (Input.GetMouseButtonDown(1))
        {
            MouseDownPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);//记录鼠标按下的点
            CameraPresentPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
            CameraPresentAngle = new Vector3(Camera.main.transform.localEulerAngles.x, Camera.main.transform.localEulerAngles.y, Camera.main.transform.localEulerAngles.z);
            // The orbit centre is taken from the pose at the press, so dragging turns around the
            // point the camera faced at that moment.
            CameraLookAtPosition = GetCameraLookAtPosition(CameraPresentPosition, CameraPresentAngle, CameraRadius);

        }
        if (Input.GetMouseButton(1))
        {
            Transform cameraTransform = Camera.main.transform;
            Vector2 Vec = new Vector2(Input.mousePosition.x, Input.mousePosition.y);//当前鼠标的点
            // Only yaw changes: it is the yaw at the press plus 0.06 degrees per pixel, so 100
            // pixels to the right adds 6 degrees.
            float _y = CameraPresentAngle.y + (Vec.x - MouseDownPoint.x) * TurnSensitivity;
            cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x, _y, cameraTransform.localEulerAngles.z);

            // Placing the camera back from the fixed look-at point at the new yaw makes it circle
            // that point instead of turning in place.
            cameraTransform.localPosition = GetCameraPosition(CameraLookAtPosition, cameraTransform.localEulerAngles, CameraRadius);



        }
        #endregion

    }
}
