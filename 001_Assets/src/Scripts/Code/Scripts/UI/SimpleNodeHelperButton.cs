/*
 * Toggles a SimpleNodeHelper popup that is created once on first show and then reused. Before
 * showing, it hides any SimpleNodeErrorButton under the same parent. When helpText is empty, it
 * follows the logic editor's current node instead.
 */
using UnityEngine;

public class SimpleNodeHelperButton : UI.Button
{
	[Header("Simple node button"), SerializeField] private GameObject windowBackground;
	[SerializeField] private string helpText;

	private SimpleNodeHelper helper;
	private LevelEditor.LogicEditorNode node;

	public override void Click()
	{
		base.Click();

		if (helper == null || !helper.IsVisible)
		{
			Show();
			return;
		}
		Hide();
	}

	public void Show()
	{
		SimpleNodeErrorButton errorButton = transform.parent.gameObject.GetComponentInChildren<SimpleNodeErrorButton>();
		if (errorButton != null)
		{
			errorButton.Hide();
		}

		if (helper == null)
		{
			// The click callback is handed over only if this object is active when the helper is
			// first built. A later Show keeps whatever callback was given then.
			helper = SimpleNodeHelper.Create(helpText, windowBackground, gameObject.activeSelf ? Click : null, false);
		}
		helper.Show();

		if (string.IsNullOrEmpty(helpText))
		{
			UpdateNewNode();
		}
	}
	public void Hide()
	{
		if (helper != null)
		{
			helper.Hide();
		}
	}

	/// <summary>
	/// The first call only records the current node. Later calls clear the description when a
	/// different, non-null node is current. A null current node leaves the stored node unchanged.
	/// </summary>
	private void UpdateNewNode()
	{
		if (node == null)
		{
			node = LogicEditorManager.CurrentNode;
			return;
		}
		if (LogicEditorManager.CurrentNode == null)
		{
			return;
		}
		if (node != LogicEditorManager.CurrentNode)
		{
			helper.UpdateDescription(string.Empty);
			node = LogicEditorManager.CurrentNode;
		}
	}


	/// <summary>
	/// Hides the popup along with the button so it is not left open.
	/// </summary>
	private void OnDisable()
	{
		if (helper != null)
		{
			helper.Hide();
		}
	}
}
