/*
 * Plays the campaign intro when Player.GetTime() is 0 and otherwise loads the mission scene at
 * once. In the intro each paragraph becomes a cloned TextMesh that fades and slides in after the
 * previous one's reading time, and then the start button is drawn. DisplayIntro builds the texts
 * and schedules them by writing fade timestamps, and Update turns those timestamps into alpha and
 * position each frame. DisplayStartButton activates the button early with its renderer off, so
 * Space can trigger it before it is drawn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Unity.Mathematics;


public class BaseLoaderFromMenu : MonoBehaviour
{
	public LightPlanetInMenu planet;
	public MeshRenderer mr;
	public GameObject bkgStars;
	public TextMesh prefab;

	public int wordsPerMinute = 150;
	public float stopsCharTime = 0.75f;
	public float minTime = 1.0f;
	public float fadeInTime = 1.0f;

	public GameObject startButton;
	public TextMesh tmStart;

	public AnimationCurve fadeCurve;
	public float posOffset;

	public void Start()
	{
		if (Player.GetTime() == 0)
		{
			StartCoroutine(DisplayIntro());
			StartCoroutine(DisplayStartButton());
		}
		else
		{
			SceneManager.LoadScene("mission");
		}
	}

	private const float MaxParagraphHeight = 2;
	private const int Paragraphs = 3;
	private TextMesh[] texts;
	private Material[] textMaterials;
	private float[] textFadeIn;
	private float[] textFadeOut;
	private float[] readTime;

	private float targetX;

	private IEnumerator DisplayIntro()
	{
		string[] paragraphs = CampaignLocalization.GetIntro(Campaign.CurrentId);
		int total = paragraphs.Length;
		int itter = 0;

		prefab.gameObject.SetActive(true);
		startButton.SetActive(false);

		bkgStars.SetActive(Campaign.Current.introBkg != Campaign.IntroType.Black);
		planet.gameObject.SetActive(Campaign.Current.introBkg == Campaign.IntroType.StarsWithPlanet);

		targetX = prefab.transform.localPosition.x;
		// The prefab is lifted before cloning so the clones inherit the shift: 1 paragraph adds 0
		// units, 2 add 1 and 3 or more add 2.
		prefab.transform.localPosition += new Vector3(0, MaxParagraphHeight * (math.min(2, total - 1) / 2.0f), 0);
		float height = 0;
		float time = 0;
		texts = new TextMesh[total];
		textMaterials = new Material[total];
		textFadeIn = new float[total];
		textFadeOut = new float[total];
		readTime = new float[total];
		for (int i = 0; i < total; i++)
		{
			texts[i] = Instantiate<TextMesh>(prefab, prefab.transform.parent);
			// Clones start posOffset to the left with alpha 0; Update slides them to targetX as
			// they fade in.
			texts[i].transform.localPosition -= new Vector3(posOffset, height, 0);
			texts[i].text = paragraphs[i];
			texts[i].GetComponent<MUI_setup_LineBreak>().BreakNowText(false);
			texts[i].gameObject.SetActive(false);

			textMaterials[i] = texts[i].GetComponent<MeshRenderer>().material;
			textMaterials[i].SetColor("_Color", new Color(1, 1, 1, 0));

			height += CountLines(texts[i].text) * texts[i].lineSpacing * 0.5f;
			height += texts[i].lineSpacing * 0.25f; // space after paragraph
			// Every third paragraph resets the offset, so paragraphs 4 to 6 reuse the positions of
			// 1 to 3.
			if ((i + 1) % Paragraphs == 0)
			{
				height = 0;
			}

			readTime[i] = CalculateTime(texts[i].text);
			time += readTime[i];
		}

		UpdatePlanet();
		// Planet drift shrinks as total reading time grows, capped at 0.04: 25 s of text gives 0.5
		// / 25 = 0.02.
		planet.speedX = math.min(0.04f, 0.5f / time);

		prefab.gameObject.SetActive(false);

		yield return new WaitForSeconds(2.5f);

		while (itter < total)
		{
			texts[itter].gameObject.SetActive(true);
			textFadeIn[itter] = Time.unscaledTime;

			yield return new WaitForSeconds(readTime[itter]);

			// The last paragraph never gets a fade-out time, so it stays on screen; this also
			// keeps readTime[i + 1] in Update in range.
			if (itter < total - 1)
			{
				textFadeOut[itter] = Time.unscaledTime;
			}
			itter++;
		}

		tmStart.text = Trl.Get("tStartCTA");
		startButton.GetComponent<MeshRenderer>().enabled = true;
	}

	private IEnumerator DisplayStartButton()
	{
		yield return new WaitForSeconds(2.5f);

		tmStart.text = Trl.Get("tSkipIntro");
		startButton.GetComponent<MeshRenderer>().enabled = false;
		startButton.SetActive(true);
	}

	private void Update()
	{
		if (texts == null) return; // no intro: the scene is going on to "mission"
		const string colVar = "_Color";
		for (int i = 0; i < texts.Length; i++)
		{
			if (textMaterials[i] == null || texts[i] == null) continue;

			// Fade-in updates only until a fade-out time exists, and it stops once alpha is
			// exactly 1.
			if (textFadeIn[i] != 0 && textFadeOut[i] == 0)
			{
				Color c = textMaterials[i].GetColor(colVar);
				if (c.a != 1)
				{
					float lerp = math.saturate((Time.unscaledTime - textFadeIn[i]) / fadeInTime);
					c.a = fadeCurve.Evaluate(lerp); 
					textMaterials[i].SetColor(colVar, c);

					var p = texts[i].transform.localPosition;
					p.x = math.lerp(targetX - posOffset, targetX, c.a);
					texts[i].transform.localPosition = p;
				}
			}
			else if (textFadeOut[i] != 0)
			{
				Color c = textMaterials[i].GetColor(colVar);
				if (c.a != 0)
				{
					// Fade-out lasts as long as the next paragraph's reading time, which is also
					// the gap until the next fade-out.
					float lerp = math.saturate((Time.unscaledTime - textFadeOut[i]) / readTime[i + 1]);
					c.a = 1 - fadeCurve.Evaluate(lerp);
					textMaterials[i].SetColor(colVar, c);
				}
			}
		}

		if (startButton.activeSelf && Input.GetKeyDown(KeyCode.Space))
		{
			startButton.SendMessage("Click");
		}
	}

	private int CountLines(string text)
	{
		int count = 1;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\n')
			{
				count++;
			}
		}

		return count;
	}

	private float CalculateTime(string text)
	{
		if (string.IsNullOrEmpty(text)) return 0;

		int2 wordsAndStops = CountWords(text);
		// With the defaults, 30 words and 3 stop characters give 60·30/150 + 3·0.75 = 14.25 s, and
		// never less than minTime.
		float t = 60f * wordsAndStops.x / wordsPerMinute;
		t += wordsAndStops.y * stopsCharTime;

		t = math.max(minTime, t);

		return t;
	}

	private int2 CountWords(string text)
	{
		int words = 0;
		int stops = 0;
		int wordLength = 0;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == ' ')
			{
				// wordLength holds the index of the previous space, and a word counts when at
				// least one character sits between two spaces. 'ab cd ef' gives 2, because the
				// text after the last space adds none.
				if (i - wordLength > 1) words++;
				wordLength = i;
			}
			else if (c == '-' || c == '.' || c == ',' || c == ':' || c == ';' || c == '!' || c == '?')
			{
				stops++;
			}
		}

		return new int2(words, stops);
	}

	private void UpdatePlanet()
	{
		Material m = Resources.Load<Material>("Planets/planet_space_" + Campaign.Current.planetIcon);
		mr.material = m;
	}

	public void StartNow()
	{
		SceneManager.LoadScene("mission");
	}
}
