/*
 * Connects to the gun named gunName on Awake; Hit sends "shake" only while the link exists and is
 * connected.
 */
using UnityEngine;

public class ReciveBluetooth : MonoBehaviour
{
    public static ReciveBluetooth Instance;

    // 蓝牙枪名称
    public string gunName = "Gun";
    public BluetoothLink link;

    void Awake()
    {
        Instance = this;
        link = BluetoothLink.Connect(gunName);
    }

    // 玩家受击：通知枪震动
    public void Hit()
    {
        if (link != null && link.IsConnected)
        {
            link.Send("shake");
        }
    }
}
