/*
 * Enables the gyroscope at Start, then every frame sets its object's local rotation to the device
 * attitude.
 */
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
        //设备姿态即摄像机的朝向
        transform.localRotation = Input.gyro.attitude;
    }
}
