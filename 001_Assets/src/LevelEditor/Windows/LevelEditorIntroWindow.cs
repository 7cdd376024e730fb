/*
 * Edits the campaign's intro pages as a list of multiline text rows, working on a copy of the
 * stored array until Apply writes it back and saves the project. Every edit first pulls the typed
 * text back from the UI rows, then changes the array and rebuilds the rows, because Build
 * recreates them from the array. The add button hides at ten pages.
 */
using System;
using UnityEngine;

public class LevelEditorIntroWindow: Window
{
	[SerializeField] private WindowItem prefab;
	[SerializeField] private MUI_ClippedScroll scroll;
	[SerializeField] private GameObject btnAdd;
	[SerializeField] private GameObject wndOverview;

	private const int maxPages = 10;
	private CampaignData cd;
	private string[] intro;

	private void OnEnable()
	{
		cd = LevelEditor.Project.Current.campaignData;
		// An empty intro still shows one blank page so there is a row to type in.
		if (cd.intro.Length == 0) intro = new string[] { string.Empty }; else
		{
			intro = new string[cd.intro.Length];
			Array.Copy(cd.intro, intro, cd.intro.Length);
		}

		Repaint();		
		Build();
	}

	private void Build()
	{
		EmptyHolder(scroll, 1);

		BuildListGrid(
			intro.Length, 1, 0, 4.5f, GridAlignment.Side,
			scroll, prefab.transform, prefab,
			null,
			(int idx, Component c) =>
			{
				WindowItem e = (WindowItem)c;
				e.objects[0].GetComponent<MUI_MultilineInputText>().text = intro[idx];
				e.objects[1].GetComponent<MUI_click_CallFunction_Int>().param = idx;
			}
		);

		// Rows are 4.5 units apart, so three pages put the add button at y = -14.
		btnAdd.transform.localPosition = new Vector3(
			btnAdd.transform.localPosition.x, intro.Length * -4.5f - 0.5f, 0f
		);
	}

	private void Repaint()
	{
		btnAdd.SetActive(intro.Length < maxPages);
	}
	
	internal void AddPage()
	{		
		// Must run before the array is resized, because it reads one row per current page.
		CopyText();		
		
		Array.Resize(ref intro, intro.Length + 1);
		intro[intro.Length -1] = string.Empty;
		Repaint();
		Build();
	}

	internal void RemovePage(int idx)
	{
		CopyText();

		string[] v = new string[intro.Length - 1];
		for (int n = 0; n < idx; n++) v[n] = intro[n];
		for (int n = idx; n < v.Length; n ++) v[n] = intro[n+1];
		intro = v;

		Repaint();
		Build();
	}

	internal void StripEmpty()
	{
		void Strip(int idx)
		{
			string[] v = new string[intro.Length - 1];
			for (int n = 0; n < idx; n++) v[n] = intro[n];
			for (int n = idx; n < v.Length; n ++) v[n] = intro[n+1];
			intro = v;
		}

		CopyText();

		// Walking backwards keeps indices of unvisited pages valid as earlier removals shift the
		// array; if every page is empty the result has no pages.
		for (int n = intro.Length - 1; n >= 0; n--) 
			if (string.IsNullOrEmpty(intro[n])) Strip(n);		

		Repaint();
		Build();
	}

	private void CopyText()
	{
		for (int n = 0; n < intro.Length; n ++)
		{
			// Page n's row is child n + 1 of the scroll container.
			MUI_MultilineInputText t = scroll.container.transform
				.GetChild(n + 1).GetComponent<WindowItem>()
				.objects[0].GetComponent<MUI_MultilineInputText>();

			intro[n] = t.text;
		}
	}

	public void Apply()
	{
		Hide();
		// Stripping pulls the current text from the rows before the copy is stored.
		StripEmpty();
		cd.intro = intro;
		LevelEditor.Project.Current.Save(false);		
		wndOverview.SetActive(true);
	}
}
