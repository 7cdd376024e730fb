/*
 * Edits one custom dialogue character on a portrait. Create or Draw binds the character, applies
 * the inspector patterns and paints the shared portrait material. Next and Prev step one face part
 * and redraw. Confirm validates the typed name, adds new characters to the custom list, renames
 * the id and fires the callbacks before hiding the window.
 */
using UnityEngine;

public class CreateCharacterWindow : MonoBehaviour
{
    [SerializeField]
    private Renderer portrait;
    [SerializeField]
    private MUI_InputText input;
    [SerializeField]
    private TextMesh tmValidation;
    [SerializeField]
    private TextMesh tmDbgMaterial;
    [SerializeField]
    private string[] validPatterns;
    private DialogCharacter dc;

    public CharacterModified onModified;

    public delegate void CharacterModified(DialogCharacter dc);

    public CharacterIdModified onIdChanged;

    public delegate void CharacterIdModified(DialogCharacter dc, string newId);

    void Awake()
    {
        if (tmDbgMaterial != null)
            tmDbgMaterial.text = "";

        // Awake resets the whole character list, disposing custom characters, so the window starts
        // with built-ins only.
        DialogCharacterMaterial.material = portrait.material;
        DialogCharacterList.Reset();
    }

    void Next(int i)
    {
        dc.Next(i);
        Draw(dc);
    }

    void Prev(int i)
    {
        dc.Previous(i);
        Draw(dc);
    }
    private void ShowError(string s)
    {
        tmValidation.text = Trl.Get(s);
        tmValidation.gameObject.SetActive(true);
    }

    /// <summary>
    /// The trimmed name must be 4 to 24 characters, and its id must not match a built-in or another
    /// custom character.
    /// </summary>
    private bool Validate()
    {
        if (string.IsNullOrEmpty(input.text) || input.text.Trim().Length < 4)
        {
            ShowError("tNameTooShort");
            return false;
        }

        if (input.text.Trim().Length > 24)
        {
            ShowError("tNameTooLong");
            return false;
        }

        string newId = GetFormatedId(input.text.Trim());
        for (int i = 0; i < DialogCharacterList.builtinCharacters.Count; i++)
        {
            if (DialogCharacterList.builtinCharacters[i].id == newId)
            {
                ShowError("tNameExists");
                return false;
            }
        }

        for (int i = 0; i < DialogCharacterList.customCharacters.Count; i++)
        {
            // Skipping the edited character itself lets it keep its current name.
            if (!ReferenceEquals(DialogCharacterList.customCharacters[i], dc) && DialogCharacterList.customCharacters[i].id == newId)
            {
                ShowError("tNameExists");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// E.g. "Red Fox" becomes "#Red_Fox".
    /// </summary>
    private string GetFormatedId(string name)
    {
        return "#" + name.Replace(' ', '_');
    }

    internal void Confirm()
    {
        if (!Validate())
        {
            return;
        }

        // An id not found means a new character, which goes to the front of the custom list.
        if (DialogCharacterList.Get(dc.id) == null)
        {
            DialogCharacterList.customCharacters.Insert(0, dc);
        }

        string newId = GetFormatedId(input.text.Trim());
        if (dc.id != newId)
        {
            // Listeners see the old id on dc along with newId, before the rename.
            if (onIdChanged != null)
                onIdChanged(dc, newId);

            dc.id = newId;
        }

        if (onModified != null)
            onModified(dc);

        gameObject.SetActive(false);
    }

    public DialogCharacter Create(string id)
    {
        dc = new DialogCharacter(id);
        Draw(dc);

        return dc;
    }

    /// <summary>
    /// SetValidPatterns may reset materialID to a pattern's first variant. The material is shared,
    /// so every renderer using it shows this character.
    /// </summary>
    public void Draw(DialogCharacter dialogCharacter)
    {
        dc = dialogCharacter;
        dc.SetValidPatterns(validPatterns);
        portrait.material = dc.GetSharedMaterial();
    }

    public void SetNameFromID(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            input.text = string.Empty;
        }
        else
        {
            // Reverses GetFormatedId: "#Red_Fox" gives "Red Fox". The id's first character is
            // dropped whatever it is.
            string name = id.Substring(1).Replace('_', ' ');
            input.text = name;
        }
        tmValidation.gameObject.SetActive(false);
	}
}

public class DialogCharacterMaterial
{
    public static Material material;
}
