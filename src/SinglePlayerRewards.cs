/*
 * Reward table loaded once from Resources and cached. Each lookup scans roomRewards for the first
 * entry whose mode matches and returns its score or coins, or 0 if no entry matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class SinglePlayerRewards : ScriptableObject
{	
	protected static SinglePlayerRewards instance_;
	public static SinglePlayerRewards instance 
	{
		get 
		{
			if (instance_ == null) 
			{
				instance_ = Resources.Load ("SinglePlayerRewards", typeof(SinglePlayerRewards))as SinglePlayerRewards;
			}
			return instance_;
		}
	}

	[System.Serializable]
	public class RoomRewards {
		public MatchController.GameMode mode;
		public float Score;
		public int coins;
	}

	public List<RoomRewards> roomRewards = new List<RoomRewards>();

	public float ScoreLookUp(MatchController.GameMode gameMode)
	{
		foreach(RoomRewards rr in roomRewards) {
			if(rr.mode == gameMode)
				return rr.Score;
		}
		return 0;
	}

	public int CoinsLookUp(MatchController.GameMode gameMode)
	{
		foreach(RoomRewards rr in roomRewards) {
			if(rr.mode == gameMode)
				return rr.coins;
		}
		return 0;
	}
}
