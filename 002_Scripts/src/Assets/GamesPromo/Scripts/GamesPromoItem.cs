/*
 * Holds references to the parts of one game row, which GamesPromoListScreen fills and toggles for
 * each entry.
 */
using UnityEngine;

public class GamesPromoItem : MonoBehaviour 
{
	public GameObject bkgNormal;
	public GameObject bkgNewGame;
	public GameObject icon;
	public GameObject newLabel;
	public TextMesh title;
	public TextMesh info;
	public GameObject buttonMore;
	public GameObject buttonLink;
	public GameObject buttonInstall;
}
