// Stand-in for the Bluetooth gun plugin: the gun's side of the link; it records what the game sends.
using System.Collections.Generic;

public class BluetoothLink
{
    public bool IsConnected;
    public readonly List<string> Received = new List<string>();

    public static BluetoothLink Connect(string device) { return new BluetoothLink { IsConnected = true }; }

    public void Send(string command) { if (IsConnected) Received.Add(command); }
}
