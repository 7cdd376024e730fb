// Stand-in for Rewired's Control Mapper (controls set-up screen): opens and closes without a screen, since no device can be remapped.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
	public class ControlMapper : MonoBehaviour
	{
		public bool showKeyboard = true;
		public bool showMouse = true;
		public ScriptableObject language;

		public bool isOpen { get; private set; }

		public event Action onScreenClosed;

		void Awake()
		{
			if (language == null)
				language = ScriptableObject.CreateInstance<LanguageData>();
		}

		public void Open() => isOpen = true;

		public void Close(bool save)
		{
			if (!isOpen)
				return;
			isOpen = false;
			onScreenClosed?.Invoke();
		}
	}

	// The Control Mapper's texts; the stand-in has no screen, so it holds none.
	public class LanguageData : ScriptableObject
	{
	}
}
