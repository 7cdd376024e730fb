/*
 * Holds dialogues back in a static list instead of showing them at once, marking pending ones with
 * two icons and by hiding the toHide renderers. Add queues an item, or shows it right away when no
 * holder exists in the scene. Show later plays the items in order through a coroutine that waits
 * while Dialogue is visible and then offers a double-reward dialogue for items with positive
 * credits and reputation. Once the list is empty, the icons go off and the renderers come back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueHolder : MonoBehaviour
{
    public AudioSource audioSource;
    public GameObject icon;
    public GameObject icon_PC;
    public MeshRenderer[] toHide;

    static DialogueHolder instance;
    /// <summary>
    /// Static and created on the first Add, so held items outlive the holder instance, and Awake
    /// relights the icons for them.
    /// </summary>
    static List<DialogueHolderItem> dialogs;

    class DialogueHolderItem
    {
        public string text;
        public bool yesNo;
        public int dblCredits;
        public int dblReputation;
        public eNation dblNation;

        public DialogueHolderItem(string t, bool y, int credits, int reputation, eNation nation)
        {
            text = t;
            yesNo = y;
            dblCredits = credits;
            dblReputation = reputation;
            dblNation = nation;
        }
    }

    public void Awake()
    {
        instance = this;
        icon.SetActive(IsActive());
        icon_PC.SetActive(IsActive());
    }

    public void ShowHoldedDialogue()
    {
        StartCoroutine(ShowHoldedDialogueCoroutine());
    }

    public IEnumerator ShowHoldedDialogueCoroutine()
    {
        // Null means nothing was ever held.
        if (dialogs == null) yield break;
        while (dialogs.Count > 0)
        {
            if (dialogs[0].yesNo)
                Dialogue.ShowYesNo(dialogs[0].text);
            else
                Dialogue.Show(dialogs[0].text);

            // wait until the player closed the dialogue
            while (Dialogue.IsVisible())
                yield return null;

            // Both values must be positive; a zero in either skips the reward dialogue.
            if (dialogs[0].dblCredits > 0 && dialogs[0].dblReputation > 0)
                Quest.ShowDoubleRewardDialogue(dialogs[0].dblCredits, dialogs[0].dblReputation, dialogs[0].dblNation);

            // The item is removed only after its dialogue closes, so IsActive stays true while it
            // is on screen.
            dialogs.RemoveAt(0);
        }

        dialogs.Clear();
        icon.SetActive(false);
        icon_PC.SetActive(false);
        SetRenderersVisibility(true);
    }

    void SetRenderersVisibility(bool visible)
    {
        foreach (var r in toHide)
            r.enabled = visible;
    }

    public static bool IsActive()
    {
        return dialogs != null && dialogs.Count > 0;
    }

    public static void PlaySound()
    {
        if (!instance)
            return;

        instance.audioSource.volume = MUI_data.GetFloat(eSlider.SoundVolume);
        instance.audioSource.Play();
    }

    public static void Show()
    {
        if (instance)
            instance.ShowHoldedDialogue();
    }

    /// <summary>
    /// Here dblReward is passed on as the reputation amount.
    /// </summary>
    public static void Add(string text, int dblCredits, int dblReward, eNation dblNation)
    {
        Add(text, false, dblCredits, dblReward, dblNation);
    }

    public static void Add(string text, bool yesNo = false, int dblCredits = 0, int dblReputation = 0, eNation dblNation = eNation.player)
    {
        if (!instance)
        {
            // no holder in this scene, show it right away
            Dialogue.Show(text);
            // Without a holder, the text goes straight to Dialogue.Show and the yesNo flag is not
            // used.
            if (dblCredits > 0 && dblReputation > 0)
                Quest.ShowDoubleRewardDialogue(dblCredits, dblReputation, dblNation);
            return;
        }

        if (dialogs == null)
            dialogs = new List<DialogueHolderItem>(1);

        dialogs.Add(new DialogueHolderItem(text, yesNo, dblCredits, dblReputation, dblNation));
        instance.icon.SetActive(true);
        instance.icon_PC.SetActive(true);
        instance.SetRenderersVisibility(false);
        ShowLevelUpButton.Hide();
    }

    public static void AddYesNo(string text)
    {
        Add(text, true);
    }
}
