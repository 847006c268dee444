/*
 * Integer message identifiers for player telegrams; the keeper state handler switches on five of
 * them.
 */
using UnityEngine;

public class CPlayerMsg {
	public const int RecevieBall	= 0;
	public const int PassToMe		= 1;
	public const int Support		= 2;
	public const int GoHome			= 3;
	public const int Wait			= 4;
	public const int CheckJump		= 5;
	
	public const int GoalWin		= 6;
	public const int GoalLose		= 7;


}
