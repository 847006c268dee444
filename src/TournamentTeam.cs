/*
 * Record for one tournament nation: its code, total wins and six scores.
 */
using UnityEngine;

public class TournamentTeam
{
	public string		Code;			// nation code
	public int			Win;			// number of total win
	public int[]		Score = new int[6];
}
