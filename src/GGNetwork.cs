using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The realtime connection: one room on the room server, and the buffer messages are written to and
/// read from. Lives across scene loads; messages are read on the main thread only.
/// </summary>
public class GGNetwork : MonoBehaviour {

	public enum GGMessageType {
		HandShake,
		Intro,
		ThrowBall,
		ChooseThrowDir,
		BoardState,
		JackDrowned,
		GameSync
	}

	public class NetworkEventRaiseOptions {
		public enum ReceiverGroup {
			Others = 0
		}
	}

	// Written at the head of every message, so the reader knows how it was written.
	const byte protocolVersion = 1;

	static GGNetwork instance_;
	public static GGNetwork instance {
		get {
			if (instance_ == null) {
				GameObject go = new GameObject("GGNetwork");
				DontDestroyOnLoad(go);
				instance_ = go.AddComponent<GGNetwork>();
			}
			return instance_;
		}
	}

	public event Action<GGNetwork> onMessageReceived;

	public int curMessageProtocolVersion { get; private set; }
	public bool isConnected { get { return client != null && client.connected; } }
	// Left on purpose (StopServer), as against a connection that dropped.
	public bool isStopped { get { return client == null; } }
	public bool isInRoom { get; private set; }

	RoomClient client;
	int others;
	Queue<byte[]> messages = new Queue<byte[]>();
	MemoryStream writeBuffer;
	BinaryWriter writer;
	byte[] written;
	BinaryReader reader;

	/// <summary>
	/// Joins the next room of this type that waits for a player, or opens one.
	/// </summary>
	public void JoinRandomRoom(string roomType) {
		if (Connect()) client.Send("JOIN " + roomType);
	}

	/// <summary>
	/// Joins the room of this name, the one both players of a match know.
	/// </summary>
	public void JoinRoom(string roomName) {
		if (Connect()) client.Send("ROOM " + roomName);
	}

	bool Connect() {
		isInRoom = false;
		others = 0;
		if (!isConnected) {
			client = new RoomClient(RoomClient.Address);
			if (!client.connected) Debug.LogError("Cannot reach the room server at " + RoomClient.Address);
		}
		return client.connected;
	}

	public void StopServer() {
		if (client != null) client.Close();
		client = null;
		isInRoom = false;
		others = 0;
		messages.Clear();
	}

	// Takes what the room server sent so far: room changes are applied, messages queued in order.
	void Receive() {
		string kind;
		string data;
		while (client != null && client.TryReceive(out kind, out data)) {
			if (kind == "JOINED") {
				isInRoom = true;
				others = int.Parse(data.Split(' ')[1]);
				messages.Clear();
			} else if (kind == "ENTER") {
				others++;
			} else if (kind == "EXIT") {
				others--;
			} else if (kind == "DATA") {
				messages.Enqueue(Convert.FromBase64String(data));
			}
		}
	}

	/// <summary>
	/// The other players in the room.
	/// </summary>
	public int ConnectedPlayers() {
		Receive();
		return others;
	}

	public bool HasData() {
		Receive();
		return messages.Count > 0;
	}

	public void PollMessage(GGNetworkDeserializer deserializer) {
		if (!HasData()) return;
		reader = new BinaryReader(new MemoryStream(messages.Dequeue()));
		curMessageProtocolVersion = reader.ReadByte();
		deserializer.Deserialize(reader.ReadByte(), this);
	}

	void Update() {
		if (onMessageReceived != null && HasData()) onMessageReceived(this);
	}

	public void BeginWrite(int type) {
		writeBuffer = new MemoryStream();
		writer = new BinaryWriter(writeBuffer);
		writer.Write(protocolVersion);
		writer.Write((byte)type);
	}

	public void AddInt(int value) { writer.Write(value); }
	public void AddFloat(float value) { writer.Write(value); }
	public void AddBool(bool value) { writer.Write(value); }
	public void AddString(string value) { writer.Write(value ?? ""); }

	public void AddVector3(Vector3 value) {
		writer.Write(value.x);
		writer.Write(value.y);
		writer.Write(value.z);
	}

	public void EndWrite() {
		writer.Flush();
		written = writeBuffer.ToArray();
	}

	/// <summary>
	/// Sends the message last written. The room server keeps the order of every message, so reliable
	/// and unreliable ones travel alike; the receivers are the others in the room.
	/// </summary>
	public void Send(bool reliable, byte receiverGroup) {
		if (isConnected) client.Send("DATA " + Convert.ToBase64String(written));
	}

	/// <summary>
	/// A message that is only its type.
	/// </summary>
	public void Send(int type, bool reliable) {
		BeginWrite(type);
		EndWrite();
		Send(reliable, (byte)NetworkEventRaiseOptions.ReceiverGroup.Others);
	}

	public int GetInt() { return reader.ReadInt32(); }
	public float GetFloat() { return reader.ReadSingle(); }
	public bool GetBool() { return reader.ReadBoolean(); }
	public string GetString() { return reader.ReadString(); }

	public Vector3 GetVector3() {
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		return new Vector3(x, y, reader.ReadSingle());
	}
}

/// <summary>
/// Message numbers as the match reads them; the first five equal the GGMessageType they are written as.
/// </summary>
public static class MessageIDS {
	public const int THROW_BALL = (int)GGNetwork.GGMessageType.ThrowBall;
	public const int CHOOSE_THROW_DIR = (int)GGNetwork.GGMessageType.ChooseThrowDir;
	public const int BOARD_UPDATE = (int)GGNetwork.GGMessageType.BoardState;
	public const int JACK_DROWN = (int)GGNetwork.GGMessageType.JackDrowned;
	public const int GAME_SYNC = (int)GGNetwork.GGMessageType.GameSync;
	public const int BEGIN_GAME_PLAY = 7;
	public const int REMATCH_ACCEPT = 8;
	public const int PRESET_MESSAGE = 9;
	public const int REMATCH_DECLINE = 10;
}

public interface GGNetworkDeserializer {
	void Deserialize(int type, GGNetwork network);
}
