// Stand-in for the Bluetooth gun plugin: the gun's side of the link; it records what the game sends.
using System.Collections.Generic;

public class BluetoothLink
{
    public string Device;
    public bool IsConnected;
    public readonly List<string> Received = new List<string>();

    public static BluetoothLink Connect(string device) { return new BluetoothLink { Device = device, IsConnected = true }; }

    public void Send(string command) { if (IsConnected) Received.Add(command); }
}
