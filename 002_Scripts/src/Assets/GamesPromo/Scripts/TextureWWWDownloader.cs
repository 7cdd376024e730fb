/*
 * Keeps one Download per url in a static dictionary that nothing here empties. A Download holds
 * either a texture from Resources or a web request that is checked only when done or texture is
 * read; Poll then decodes the data and frees the request.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

// Textures by url, each fetched once: from the Resources folder when shipped there, else downloaded.
public static class TextureWWWDownloader
{
	public class Download
	{
		protected string url;
		protected UnityWebRequest request;
		protected Texture2D loadedTexture;

		public Download (Texture2D texture)
		{
			loadedTexture = texture;
		}

		public Download (string _url)
		{
			url = _url;
			request = UnityWebRequest.Get (url);
			request.SendWebRequest ();
		}

		// true when the texture is loaded or the download failed
		public bool done
		{
			get
			{
				Poll ();
				return request == null;
			}
		}

		public Texture2D texture
		{
			get
			{
				Poll ();
				return loadedTexture;
			}
		}

		protected void Poll ()
		{
			if (request == null || !request.isDone)
			{
				return;
			}
			if (string.IsNullOrEmpty (request.error))
			{
				Texture2D tex = new Texture2D (2, 2);
				// Undecodable bytes leave the texture null, yet the request is still released, so
				// done becomes true.
				if (tex.LoadImage (request.downloadHandler.data))
				{
					tex.name = url;
					loadedTexture = tex;
				}
			}
			else
			{
				GamesPromoConfig.LogError ("Texture download failed " + url + " " + request.error);
			}
			request.Dispose ();
			request = null;
		}
	}

	static Dictionary <string, Download> downloads = new Dictionary <string, Download> ();

	public static Download GetTexture (string url)
	{
		return GetTexture (url, "");
	}

	public static Download GetTexture (string url, string resourcesFolder)
	{
		Download d;
		// Keyed by url alone: a later call with another resourcesFolder gets the first Download,
		// and a failed one is never retried.
		if (downloads.TryGetValue (url, out d))
		{
			return d;
		}
		// Example: folder Promo and a url ending in icons/game.png load the Resources path
		// Promo/game.
		Texture2D shipped = resourcesFolder.Length > 0 ? Resources.Load <Texture2D> (resourcesFolder + "/" + Path.GetFileNameWithoutExtension (url)) : null;
		d = shipped != null ? new Download (shipped) : new Download (url);
		downloads.Add (url, d);
		return d;
	}
}
