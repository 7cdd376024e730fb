/*
 * Drives a small badge that cycles through the icons of promoted games, with a row of position
 * dots. Start hides its parts and triggers GamesPromoConfig loading. Once the list exists, Update
 * runs setup one time: it builds a filtered list, requests every icon texture, picks the new-game
 * highlight and lays out the dots. After that, Update moves to the next icon after three seconds
 * once its texture has arrived, wrapping back to index -1, which shows no icon and reveals
 * objectsUnderIcon instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamesPromoIcon : MonoBehaviour 
{
	public GameObject bkgNormal;
	public GameObject bkgNewGame;
	public TextMesh textNewGame;
	public GameObject iconGame;
	public GameObject point0;
	public GameObject point1;
	public Material pointMaterialNormal;
	public Material pointMaterialSelected;
	public Material pointMaterialNewGame;
	public GameObject[] objectsUnderIcon;

	protected const int maxPoints = 7;
	protected const float showIconTime = 3; // in seconds

	protected List <GamesPromoConfig.GameInfo> games = new List <GamesPromoConfig.GameInfo> ();
	protected bool initializing;
	protected string newLabel = ""; // for some languages label "new" instead of "new game"
	/// <summary>
	/// This stays -2 when no game is highlighted; otherwise it holds the filtered index of the
	/// NewGameID game.
	/// </summary>
	protected int newGameIndex = -2; // -1 means last
	protected GameObject[] points;
	protected int currentIconIndex = -1; // -1 means no icon
	protected float currentIconShowTime;

	void Start ()
	{
		initializing = true;
		bkgNormal.SetActive (false);
		bkgNewGame.SetActive (false);
		iconGame.SetActive (false);
		for (int i = 0; i < objectsUnderIcon.Length; i++)
		{
			objectsUnderIcon [i].SetActive (false);
		}
		point0.SetActive (false);
		point1.SetActive (false);

		GamesPromoConfig.GetGames ();
	}

	void Update ()
	{
		// Setup runs once. initializing is cleared as soon as the list exists, so a list replaced
		// later is not read again.
		if (initializing && GamesPromoConfig.GetGames () != null)
		{
			initializing = false;
			games.Clear ();

			if (GamesPromoConfig.GetGames ().Count > 0)
			{
				for (int i = 0; i < GamesPromoConfig.GetGames ().Count; i++)
				{
					TextureWWWDownloader.GetTexture (GamesPromoConfig.GetGames () [i].iconFile);
					if (GamesPromoConfig.GetGames () [i].installLink.Length > 0 || GamesPromoConfig.GetGames () [i].openLink.Length > 0)
					{
						games.Add (GamesPromoConfig.GetGames () [i]);

						// The game must match NewGameID exactly, case-sensitive unlike ReadConfig,
						// and NewGameID must not be the running game.
						if (GamesPromoConfig.GetNewGameID ().Length > 0 && GamesPromoConfig.GetNewGameID () != GamesPromoConfig.GameConfig_GetConfigValue ("GameID") && GamesPromoConfig.GetNewGameID () == GamesPromoConfig.GetGames () [i].ID)
						{
							newGameIndex = games.Count - 1;
						}
					}
					// The label can come from any config entry, whether kept or filtered out, and
					// the last non-empty one wins. When a label exists, the badge uses the
					// new-game background and no single game is highlighted.
					if (GamesPromoConfig.GetGames () [i].newLabel.Length > 0)
					{
						newLabel = GamesPromoConfig.GetGames () [i].newLabel;
					}
				}
				if (newLabel.Length > 0)
				{
					newGameIndex = -2;
				}

				bkgNormal.SetActive (newGameIndex < 0 && newLabel.Length == 0);
				bkgNewGame.SetActive (newGameIndex >= 0 || newLabel.Length > 0);
				if (newLabel.Length > 0)
				{
					textNewGame.text = newLabel;
					textNewGame.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
				}
				point0.SetActive (true);
				point1.SetActive (true);
				// Dot 0 stands for index -1 and dot k for game k-1, with at most seven dots. With
				// ten games, dot 6 covers games 5 through 9.
				int count = Mathf.Min (games.Count + 1, maxPoints); // + 1 for this game, max = maxPoints
				points = new GameObject [count];
				Vector3 pos = point1.transform.position;
				float d = point0.transform.position.x - point1.transform.position.x;
				// Dots are spaced by the x distance from point1 to point0 and centered on point1.
				// With four dots the first sits 1.5 spacings before point1, giving offsets -1.5,
				// -0.5, 0.5 and 1.5.
				pos.x -= ((float)count / 2 - 0.5f) * d;
				for (int i = 0; i < count; i++)
				{
					points [i] = Instantiate (point0, pos, point0.transform.rotation);
					points [i].transform.parent = point0.transform.parent;
					points [i].transform.localScale = point0.transform.localScale; // important

					pos.x += d;
				}
				point0.SetActive (false);
				point1.SetActive (false);

				// The first icon is shown right away only when the first config entry has an open
				// link; otherwise the cycle starts at -1.
				if (GamesPromoConfig.GetGames ().Count > 0 && GamesPromoConfig.GetGames () [0].openLink.Length > 0)
				{
					ShowIcon (0);
				}
				else
				{
					ShowIcon (-1);
				}
			}
		}
		if (!initializing && games != null && games.Count > 0)
		{
			// Moves on only after showIconTime and once the next icon's texture is done, so a slow
			// download keeps the current icon up longer. At the last game it wraps to -1 without
			// waiting.
			if (Time.time - currentIconShowTime > showIconTime && (currentIconIndex >= games.Count - 1 || TextureWWWDownloader.GetTexture (games [currentIconIndex + 1].iconFile, "GamesPromo").done)) // next icon received or last game
			{
				currentIconIndex++;
				if (currentIconIndex >= games.Count)
				{
					currentIconIndex = -1;
				}
				ShowIcon (currentIconIndex);
			}
		}
	}

	private void ShowIcon (int idx)
	{
		currentIconIndex = idx;
		currentIconShowTime = Time.time;

		for (int i = 0; i < points.Length; i++)
		{
			bool selected = false;
			// Selects dot idx+1, or the last dot when that index is past the end.
			if (i == currentIconIndex + 1 || (i == (points.Length - 1) && (currentIconIndex + 1) >= points.Length))
			{
				selected = true;
			}

			// A selected dot uses the new-game material for the highlighted game, or for index -1
			// when a label is set.
			points [i].GetComponent <Renderer> ().material =
                    !selected ? pointMaterialNormal :
                    currentIconIndex == newGameIndex || (currentIconIndex == -1 && newLabel.Length > 0) ? pointMaterialNewGame :
                    pointMaterialSelected;
		}

		if (currentIconIndex == -1)
		{
			iconGame.SetActive (false);
		}
		else
		{
			iconGame.SetActive (true);
			iconGame.GetComponent <Renderer> ().material.mainTexture = TextureWWWDownloader.GetTexture (games [currentIconIndex].iconFile, "GamesPromo").texture;
		}
		for (int i = 0; i < objectsUnderIcon.Length; i++)
		{
			objectsUnderIcon [i].SetActive (currentIconIndex == -1);
		}
	}
}
