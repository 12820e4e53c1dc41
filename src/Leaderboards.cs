/*
 * PlayedGamesManager keeps one "pid roomType" line for each network game. It loads them in Init,
 * appends a line for every game and rewrites the whole file each time.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ProtoModels.PlayerPositions {
	public class PlayerPosition {
		public string pid;
		public string name;
		public int position;
		public int score;
	}
}

/// <summary>
/// The opponents already played in network matches (pid and room), saved under persistentDataPath.
/// </summary>
public class PlayedGamesManager : SingletonInit<PlayedGamesManager> {

	List<string> played = new List<string>();

	static string FilePath { get { return Application.persistentDataPath + "/playedGames.txt"; } }

	protected override void Init() {
		if (File.Exists(FilePath)) played.AddRange(File.ReadAllLines(FilePath));
	}

	public bool IsGamePlayed(string pid) {
		// Compares only the first space-separated field, so a pid counts as played in any room
		// type.
		return played.Exists(line => line.Split(' ')[0] == pid);
	}

	public void OnGamePlayed(string pid, int roomType) {
		played.Add(pid + " " + roomType);
		File.WriteAllLines(FilePath, played);
	}
}
