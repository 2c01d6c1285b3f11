using UnityEngine;

/// <summary>
/// 陀螺仪控制摄像机旋转
/// </summary>
public class GyroController : MonoBehaviour
{
    private void Start()
    {
        Input.gyro.enabled = true;
    }

    private void Update()
    {
        //陀螺仪右手坐标转到Unity左手坐标
        Quaternion q = Input.gyro.attitude;
        transform.localRotation = Quaternion.Euler(90, 0, 0) * new Quaternion(q.x, q.y, -q.z, -q.w);
    }
}
