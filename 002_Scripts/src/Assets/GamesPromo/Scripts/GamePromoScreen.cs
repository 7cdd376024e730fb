/*
 * Fills a promo detail screen from a GamesPromoConfig.GameInfo, sending TextChanged after each
 * text so that a receiver such as MUI_setup_TextArea can refit it. Textures come from
 * TextureWWWDownloader and may still be downloading, so the icon can get a null texture.
 */
using UnityEngine;

// Detail screen of one promoted game: title, description, icon and first screenshot.
public class GamePromoScreen : MonoBehaviour
{
	public TextMesh title;
	public TextMesh descr;
	public GameObject icon;
	public GameObject screenshot;

	public void Init (GamesPromoConfig.GameInfo game)
	{
		title.text = game.title;
		title.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
		descr.text = game.descr;
		descr.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);

		icon.GetComponent <Renderer> ().material.mainTexture = TextureWWWDownloader.GetTexture (game.iconFile, GamesPromoListScreen.resourcesFolder).texture;

		// The screenshot stays hidden while its download is unfinished or failed; this method
		// shows it only if it is called again after the download ends.
		bool haveScreenshot = game.screensFiles.Count > 0 && TextureWWWDownloader.GetTexture (game.screensFiles [0]).texture != null;
		screenshot.SetActive (haveScreenshot);
		if (haveScreenshot)
		{
			screenshot.GetComponent <Renderer> ().material.mainTexture = TextureWWWDownloader.GetTexture (game.screensFiles [0]).texture;
		}
	}
}
