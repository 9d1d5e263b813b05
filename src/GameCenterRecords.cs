/*
 * Serializable data records: a leaderboard entry with player id, alias and score, and a friend
 * with id, alias and avatar path.
 */
using System;


#region Usable Classes


//------------------------------------------------
// Reference Classes 
//------------------------------------------------


[System.Serializable]
public class HighScore
{
	public string	playerId;
	public string	alias;
	public int		score;
	
}


[System.Serializable]
public class GCFriend
{
	public string id;
	public string alias;
	public string avatarPath;
}
#endregion
