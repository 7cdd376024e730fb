/*
 * Describes a dialogue portrait by an eight-letter materialID. Letter 0 picks the head folder, and
 * letters 1 to 7 pick the body, mouth, nose, eyes, addon, hair and cloth textures, loaded from
 * Resources into the seven texture slots of a material. Editing keeps the id matching one of the
 * regex patterns, tested against the PrintableId form. PrevNext steps one letter and searches for
 * a valid combination. DialogCharacterList holds the static built-in and custom characters and
 * saves the custom ones as id, materialID and name triples.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class DialogCharacter : IDisposable
{
    /*
     a string ID that ids the character
     a name that will be printed beside the dialog text box
     a string ID that ids the materials to compose the face of the dialog character
    */
    public string id;
    public string name;
    public string materialID; // e.g. AAAAAAAA is the default character, and A*** are reserved
    public string[] validPatterns;
    /// <summary>
    /// Built from validPatterns in the same order; currRegexIdx names the pattern that the current
    /// materialID is held to.
    /// </summary>
    public Regex[] validRegex;
    public int currRegexIdx;

    /// <summary>
    /// Own copy, made lazily by GetMaterial and destroyed by Dispose.
    /// </summary>
    private Material selfMaterial;
    /// <summary>
    /// {0} takes materialID[0] and {1} the letter for the part, so entry i pairs with materialID[i
    /// + 1].
    /// </summary>
    private static readonly string[] path = new string[] {
        "Heads/{0}/Body_{1}",
        "Heads/{0}/Mouth_{1}",
        "Heads/{0}/Nose_{1}",
        "Heads/{0}/Eyes_{1}",
        "Heads/{0}/Addon_{1}",
        "Heads/{0}/Hair_{1}",
        "Heads/{0}/Cloth_{1}"
        };

    public bool IsEditable
    {
        get
        {
            // Ids beginning with 'A', as many built-ins do, are locked; new characters start at
            // "BAAAAAAA".
            return materialID[0] != 'A';
        }
    }

    public DialogCharacter(string id)
    {
        this.id = id;
        this.name = "not initialized";
        this.materialID = "BAAAAAAA";
    }

    public DialogCharacter(string id, string materialID)
    {
        this.id = id;
        this.name = "not initialized";
        this.materialID = materialID;
    }

    public void SetName(string n)
    {
        name = n;
    }

    public void SetMaterialID(string n)
    {
        materialID = n;
    }

    /// <summary>
    /// Requires at least one pattern. When none matches the current id, pattern 0 is chosen and
    /// every letter is rewritten to that pattern's first variant.
    /// </summary>
    public void SetValidPatterns(string[] patterns)
    {
        validPatterns = patterns;
        validRegex = new Regex[patterns.Length];
        for (int i = 0; i < validPatterns.Length; i++)
            validRegex[i] = new Regex(validPatterns[i]);

        currRegexIdx = FindMatchingPatternIdx(false);
        if (currRegexIdx < 0)
        {
            currRegexIdx = 0;
            materialID = GetFirstVariant(materialID, validPatterns[currRegexIdx]);
        }
    }

    /// <summary>
    /// Walks the pattern's bracket groups in order and writes each group's first letter into the
    /// matching position. leaveIdx and positions at or after leaveGEIdx keep their letters. With
    /// leaveIdx set, letter 0 is kept and the search starts at index 1, skipping a group at the
    /// very start. E.g. "[B]_B[CD]_M[EF]_N[A]_E[A]_A[A]_H[A]_C[A]" turns "BZZZZZZZ" into
    /// "BCEAAAAA", or into "BZEAAAAA" with leaveIdx 1. A missing group logs an error and leaves the
    /// remaining letters unchanged.
    /// </summary>
    private string GetFirstVariant(string matID, string pattern, int leaveIdx = -1, int leaveGEIdx = -1)
    {
        // BAA[AB] => B
        // HE[AB]A[CD][EF][GH][IJ] => H
        string firstVariant = matID;
        int position = (leaveIdx < 0) ? 0 : 1;
        for (int i = ((leaveIdx < 0) ? 0 : 1); i < matID.Length; i++) // the first letter is hardcoded in the pattern 
        {
            position = pattern.IndexOf('[', position);
            if (position < 0)
            {
                Debug.LogError("bad pattern " + pattern);
                break;
            }
            position++;

            if (i != leaveIdx)
            {
                if (leaveGEIdx < 0 || i < leaveGEIdx)
                    ReplaceChar(ref firstVariant, i, pattern[position]);
            }
        }
        return firstVariant;
    }

    /// <summary>
    /// Returns the first pattern index whose regex matches, or -1. With the reset, letters are
    /// rewritten to each pattern's first variant in turn, and the rewrite carries into the next
    /// pattern. materialID takes the first matching result. leaveIdx defaults to 0, so letter 0 is
    /// kept.
    /// </summary>
    private int FindMatchingPatternIdx(bool resetToFirstVariant, int leaveIdx = 0, int leaveGEIdx = -1)
    {
        string tempMaterial = materialID;
        for (int i = 0; i < validRegex.Length; i++)
        {
            if (resetToFirstVariant)
                tempMaterial = GetFirstVariant(tempMaterial, validPatterns[i], leaveIdx, leaveGEIdx);

            Match m = validRegex[i].Match(PrintableId(tempMaterial));
            if (m.Success)
            {
                if (resetToFirstVariant)
                    materialID = tempMaterial;

                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Length is unchanged; i must lie inside the string.
    /// </summary>
    private void ReplaceChar(ref string input, int i, char c)
    {
        input = input.Remove(i, 1);
        input = input.Insert(i, c.ToString());
    }

    public string PrintableId()
    {
        return PrintableId(materialID);
    }

    /// <summary>
    /// Needs at least eight letters; any beyond the eighth are ignored.
    /// </summary>
    public string PrintableId(string m)
    {
        // PrintableId only helps us identify the materialID chars
        string printable = string.Format("{0}_B{1}_M{2}_N{3}_E{4}_A{5}_H{6}_C{7}",
            m[0],
            m[1],
            m[2],
            m[3],
            m[4],
            m[5],
            m[6],
            m[7]);
        return printable;
    }

    /// <summary>
    /// Steps letter i with wraparound, B to Z for letter 0 and A to Z otherwise. So next on 'Z'
    /// gives 'B' or 'A', and previous on 'B' at letter 0 gives 'Z'. A result that fails the current
    /// pattern starts a search for a valid combination.
    /// </summary>
    private void PrevNext(int i, bool next)
    {
        if (validRegex == null)
            return;

        string previousMaterialID = materialID;
        char prevMaterialAii = materialID[i];
        if (next)
        {
            prevMaterialAii++;
        }
        else
        {
            prevMaterialAii--;
        }

        // change only the "PrevNext"-acessed char and save the previous
        if (prevMaterialAii < ((i == 0) ? 'B' : 'A')) prevMaterialAii = 'Z'; // [A, Z]
        if (prevMaterialAii > 'Z') prevMaterialAii = (i == 0) ? 'B' : 'A'; // [BA, Z]
        ReplaceChar(ref materialID, i, prevMaterialAii);

        // if it's invalid, try the next char
        Match m = validRegex[currRegexIdx].Match(PrintableId(materialID));
        if (!m.Success)
        {
            // first letter doesn't have variants, pull other chars and start
            // an automatic index hunt for the next valid string
            int variants = 'Z' - 'B' + 1; // ascii distance
            // Letters 0 and 1 may need another pattern, so each stepped value is tried with the
            // other letters reset to some pattern's first variant.
            if (i == 0 || i == 1) // first char (B) and mouth has special variants (02)
            {
                bool foundValid = false;
                string originalMat = materialID;
                // For letter 1, the first pass keeps letters 5 to 7 (addon, hair, cloth); the
                // second pass lets them reset too.
                int times = 2;
                for (int i2 = 0; i2 < times; i2++)
                {
                    materialID = originalMat;
                    for (int j = 0; j < variants; j++)
                    {
                        if (i == 0)
                            currRegexIdx = FindMatchingPatternIdx(resetToFirstVariant: true, leaveIdx: i);
                        else // (i == 1)
                            currRegexIdx = FindMatchingPatternIdx(resetToFirstVariant: true, leaveIdx: i, leaveGEIdx: (i2 == 0) ? 5 : -1);

                        if (currRegexIdx >= 0)
                        {
                            // found a valid value, stop and get out
                            foundValid = true;
                            // Setting i2 to times ends the outer loop as well.
                            i2 = times;
                            break;
                        }

                        // if invalid, go to next char value (ABC iteration)
                        if (next)
                        {
                            prevMaterialAii++;
                        }
                        else
                        {
                            prevMaterialAii--;
                        }

                        if (prevMaterialAii < ((i == 0) ? 'B' : 'A')) prevMaterialAii = 'Z'; // [A, Z]
                        if (prevMaterialAii > 'Z') prevMaterialAii = (i == 0) ? 'B' : 'A'; // [BA, Z]
                        ReplaceChar(ref materialID, i, prevMaterialAii);
                    }
                }

                if (!foundValid)
                {
                    // failed, return to string state
                    materialID = previousMaterialID;
                }
            }
            else // different variable of chars, pull them for next value
            {
                // Other letters stay under the current pattern and keep stepping until a letter
                // matches, trying up to 26 values.
                int loopTimes = 'Z' - 'A' + 1; // just pick a high value that crosses all options
                for (int j = 0; j < loopTimes; j++)
                {
                    // go the next char value (ABC iteration)
                    if (next)
                    {
                        prevMaterialAii++;
                    }
                    else
                    {
                        prevMaterialAii--;
                    }

                    // reset the pickable edges
                    if (prevMaterialAii < ('A')) prevMaterialAii = 'Z'; // [A, Z]
                    if (prevMaterialAii > 'Z') prevMaterialAii = 'A'; // [BA, Z]
                    ReplaceChar(ref materialID, i, prevMaterialAii);

                    m = validRegex[currRegexIdx].Match(PrintableId(materialID));
                    if (m.Success)
                    {
                        break;
                    }
                }
            }
        }
    }

    public void Next(int i)
    {
        PrevNext(i, true);
    }

    public void Previous(int i)
    {
        PrevNext(i, false);
    }

    /// <summary>
    /// Each LoadTexture call may rewrite a letter of materialID to one that has a texture.
    /// </summary>
    private void FillMaterial(Material m)
    {
        m.SetTexture("_MainTex", LoadTexture(0));
        m.SetTexture("_MainTex2", LoadTexture(1));
        m.SetTexture("_MainTex3", LoadTexture(2));
        m.SetTexture("_MainTex4", LoadTexture(3));
        m.SetTexture("_MainTex5", LoadTexture(4));
        m.SetTexture("_MainTex6", LoadTexture(5));
        m.SetTexture("_MainTex7", LoadTexture(6));
    }

    /// <summary>
    /// Fills the one static material, so everything drawn with it shows the last filled character;
    /// GetMaterial gives a separate copy instead.
    /// </summary>
    public Material GetSharedMaterial()
    {
        Material m = DialogCharacterMaterial.material;
        FillMaterial(m);
        return m;
    }

    public Material GetMaterial()
    {
        if (selfMaterial == null)
        {
            selfMaterial = new Material(DialogCharacterMaterial.material);
        }

        FillMaterial(selfMaterial);
        return selfMaterial;
    }

    /// <summary>
    /// Pads materialID to eight letters with 'A'. With clamp, a missing texture makes the letter
    /// step back until one loads; e.g. with 'F' and 'E' missing but 'D' present, it ends on 'D'. It
    /// stops after 'A' is tried or after about 100 tries and may return null. Without clamp only
    /// 'A' is tried. The letter tried last stays in materialID.
    /// </summary>
    private Texture LoadTexture(int i, bool clamp = true)
    {
        while (materialID.Length < 8) materialID += "A";
        Texture texture = Resources.Load<Texture>(string.Format(path[i],
            materialID[0], // first letter, A or B
            materialID[i + 1] // each string char
            ));
        int safeThreshold = 0;

        if (clamp)
        {
            // sometimes we need a texture from a character that has less variants
            // so work back the ABC index to be safe
            while (texture == null)
            {
                char prevChar = materialID[i + 1];
                prevChar--;
                ReplaceChar(ref materialID, i + 1, prevChar);
                texture = Resources.Load<Texture>(string.Format(path[i],
                    materialID[0], // first letter, A or B
                    materialID[i + 1] // each string char
                    ));

                if (prevChar == 'A' || safeThreshold++ > 100)
                    break;
            }
        }
        else
        {
            // use only the default for missing resources
            if (texture == null)
            {
                char prevChar = 'A';
                ReplaceChar(ref materialID, i + 1, prevChar);
                texture = Resources.Load<Texture>(string.Format(path[i],
                    materialID[0], // first letter, A or B
                    materialID[i + 1] // each string char
                    ));
            }
        }

        return texture;
    }

    /// <summary>
    /// Destroys only the own copy; the shared material is left as is.
    /// </summary>
    public void Dispose()
    {
        if (selfMaterial != null)
        {
            MonoBehaviour.DestroyImmediate(selfMaterial);
            selfMaterial = null;
        }
    }
}

/// <summary>
/// Static registry; Reset and LoadFromString clear it and then recreate the built-ins with
/// AddDefault.
/// </summary>
public class DialogCharacterList
{
    public static readonly List<DialogCharacter> builtinCharacters = new List<DialogCharacter>();
    public static readonly List<DialogCharacter> customCharacters = new List<DialogCharacter>();

    public static void Reset()
    {
        Clear();
        AddDefault();
    }

    public static void Clear()
    {
        foreach (var character in customCharacters)
        {
            character.Dispose();
        }

        foreach (var character in builtinCharacters)
        {
            character.Dispose();
        }

        customCharacters.Clear();
        builtinCharacters.Clear();
    }

    /// <summary>
    /// Built-in ids carry the same '#' prefix that GetFormatedId adds, so typed names can clash
    /// with them.
    /// </summary>
    public static void AddDefault()
    {
        builtinCharacters.Add(new DialogCharacter("#INFO", "AAAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#WARNING", "ABAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#REWARD_GIRL", "BAECFAGH"));
        builtinCharacters.Add(new DialogCharacter("#PREMIUM_GIRL", "BAFAHEFG"));
        builtinCharacters.Add(new DialogCharacter("#FLIGHT_CONTROL", "BADCCFCI"));
        builtinCharacters.Add(new DialogCharacter("#MILITARY_GUY", "CACHEGAL"));
        builtinCharacters.Add(new DialogCharacter("#SYNDICATE", "ACAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#DELTA", "ADAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#TRANS", "AEAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#MECHANIC", "CAGFFAFG")); 
        builtinCharacters.Add(new DialogCharacter("#ALIEN", "AFAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#CraigBaxton", "AIAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#MakotoTanaka", "AJAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#CharlotteVernon", "AKAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#DonCortina", "ALAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#TroyStone", "AMAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#AlexJohnson", "ANAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#QuentinRomero", "AOAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#EliasRockwell", "APAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#TracyDouglas", "AQAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#MarkGoldberg", "ARAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#TinaLee", "ASAAAAAA"));
        builtinCharacters.Add(new DialogCharacter("#GabrielZane", "ATAAAAAA"));
    }

    public static void Add(DialogCharacter dc)
    {
        if (customCharacters == null)
        {
            Reset();
        }
        customCharacters.Add(dc);
    }

    /// <summary>
    /// Built-ins are searched first, so a built-in shadows a custom character with the same id.
    /// With no built-ins it returns null even if customs exist.
    /// </summary>
    public static DialogCharacter Get(string id)
    {
        if (builtinCharacters == null || builtinCharacters.Count < 1)
            return null;

        for (int i = 0; i < builtinCharacters.Count; i++)
        {
            if (builtinCharacters[i].id == id)
            {
                return builtinCharacters[i];
            }
        }

        for (int i = 0; i < customCharacters.Count; i++)
        {
            if (customCharacters[i].id == id)
            {
                return customCharacters[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Writes "id|materialID|name" for each custom character, joined by '|', e.g.
    /// "#A|BAAAAAAA|n|#B|BBAAAAAA|m"; built-ins are not saved.
    /// </summary>
    public static string GetSaveString()
    {
        string s = string.Empty;
        if (customCharacters == null || customCharacters.Count < 1)
            return string.Empty;

        for (int i = 0; i < customCharacters.Count; i++)
        {
            s += customCharacters[i].id + "|" + customCharacters[i].materialID + "|" + customCharacters[i].name + "|";
        }

        if (s.Length > 0)
            return s.Substring(0, s.Length - 1);
        else
            return string.Empty;
    }

    /// <summary>
    /// Reads consecutive triples into custom characters, then re-adds the built-ins. Empty input or
    /// fewer than three fields leaves built-ins only.
    /// </summary>
    public static void LoadFromString(string s)
    {
        Clear();

        if (string.IsNullOrEmpty(s))
        {
            AddDefault();
            return;
        }

        string[] parts = s.Split('|');
        if (parts.Length < 3)
        {
            AddDefault();
            return;
        }

        for (int i = 0; i < parts.Length; i += 3)
        {
            // Overwrites the constructor's default materialID and placeholder name with the saved
            // values.
            customCharacters.Add(new DialogCharacter(parts[i])
            {
                materialID = parts[i + 1],
                name = parts[i + 2]
            });
        }

        AddDefault();
    }
}
