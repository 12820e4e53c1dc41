/*
 * Wraps one preset text message: Send writes it under PRESET_MESSAGE to the other players, and
 * Deserialize reads the string back.
 */
using UnityEngine;

public struct MPresetMessage
{
    public string msg;

    public void Send(GGNetwork network)
    {
        network.BeginWrite(MessageIDS.PRESET_MESSAGE);
        network.AddString(msg);
        network.EndWrite();
        network.Send(true, (byte)GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
    }

    public void Deserialize(GGNetwork network)
    {
        this.msg = network.GetString();
    }
}
