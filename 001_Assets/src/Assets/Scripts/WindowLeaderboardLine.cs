/*
 * Holds the three text fields of one leaderboard row, filled by WindowLeaderboard.
 */
using UnityEngine;

public class WindowLeaderboardLine : MonoBehaviour
{
	public TextMesh pos;
	public TextMesh player;
	public TextMesh points;
}
