/*
 * Arena prefab table loaded once from Resources and cached. GetArena returns the first entry with
 * the requested type, or null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageConfig : ScriptableObject {

	protected static StageConfig instance_;
	public static StageConfig instance {
		get {
			if (instance_ == null) {
				instance_ = Resources.Load ("StageConfig", typeof(StageConfig)) as StageConfig;
			}
			return instance_;
		}
	}


	[System.Serializable]
	public class Arena {
		public GameObject obj;
		public ArenaType type;
	};
	public List<Arena> arenas = new List<Arena>();


	public GameObject GetArena(ArenaType type)
	{
		foreach (Arena arena in arenas) {
			if (arena.type == type) {
				return arena.obj;
			}
		}
		return null;
	}
}
