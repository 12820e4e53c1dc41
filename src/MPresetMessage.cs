using UnityEngine;

public struct MPresetMessage
{
    public string msg;

    public void Send(GGNetwork network)
    {
        network.BeginWrite(9);
        network.AddString(msg);
        network.EndWrite();
        network.Send(true, 0);
    }

    /// <summary>
    /// Must read the same fields, in the same order, that Send writes.
    /// </summary>
    public void Deserialize(GGNetwork network)
    {
        this.msg = network.GetString();
    }
}
