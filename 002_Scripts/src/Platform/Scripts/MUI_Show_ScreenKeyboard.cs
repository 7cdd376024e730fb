using UnityEngine;

/*
Child of a MUI_InputText: a click opens the game's on-screen keyboard (MUI_ScreenKeyboard) that fills the text field.
*/
public class MUI_Show_ScreenKeyboard : MonoBehaviour {
        public MUI_ScreenKeyboard screenKeyboard;
        public string label = "";
        public GameObject hideScreen;

        public void Click()
        {
            if (screenKeyboard == null)
            {
                Debug.LogError("MUI_Show_ScreenKeyboard - no screenKeyboard");
                return;
            }
            MUI_InputText input = GetComponentInParent<MUI_InputText>();
            if (input == null && transform.parent != null)
                input = transform.parent.GetComponentInChildren<MUI_InputText>();
            screenKeyboard.Show(input, label.Length > 0 ? Trl.Get(label) : "", hideScreen);
        }
}
