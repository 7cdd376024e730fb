/*
 * A free-text note on the logic canvas, holding a title and a description but no icon. UpdateTitle
 * shows the title trimmed to 16 characters. GetSave and Load convert the note to and from an
 * "x;y|title|desc" string with Base64-encoded text. Dispose clears the note for reuse.
 */
using UnityEngine;

namespace LevelEditor
{
    public sealed class LogicEditorNoteNode : LogicEditorNode
    {
        public string title = string.Empty;
        public string desc = string.Empty;
        
		public override void UpdateIcon()
		{
		}

		public override void UpdateTitle()
		{
			// An empty title hides the label and skips the area layout.
			if (string.IsNullOrEmpty(title))
			{
				upperTitle.gameObject.SetActive(false);
				return;
			}

            upperTitle.gameObject.SetActive(true);
			upperTitle.text = TrimLongString(title, 16);
			
			// The upper area is recalculated after its text changes.
			upperArea.Calculate();
		}

		public override void Dispose()
		{
			base.Dispose();

			title = string.Empty;
			desc = string.Empty;
			
			upperTitle.gameObject.SetActive(false);
		}

		public void CloneFrom(LogicEditorNoteNode obj)
		{
			title = obj.title;
			desc = obj.desc;
		}

        public string GetSave()
        {
	        Vector3 pos = transform.localPosition;
            // Position (1.234, -5) gives "1.23;-5|" plus two Base64 fields; Base64 text cannot
            // contain '|', ';' or '@', so user text cannot break the splits.
            return pos.x.RoundToDecimals(2) + ";" + 
                   pos.y.RoundToDecimals(2) + "|" +
                   CloudSave_Utils.EncodeBase64(title) + "|" +
                   CloudSave_Utils.EncodeBase64(desc);
        }

        public void Load(string save)
        {
	        if (string.IsNullOrEmpty(save))
	        {
		        return;
	        }
	        
	        // Expects at least three '|' parts and two ';' parts; shorter input throws out of
	        // range.
	        string[] parts = save.Split('|');
	        string[] pos = parts[0].Split(';');
	        
	        float x = pos[0].ParseFloat();
	        float y = pos[1].ParseFloat();

	        // z is always reset to 0.
	        transform.localPosition = new Vector3(x, y, 0f);

	        try
	        {
		        // If decoding throws, the raw field is kept as the title, so text that is not
		        // Base64 still loads.
		        title = CloudSave_Utils.DecodeBase64(parts[1]);
	        }
	        catch (System.Exception)
	        {
		        title = parts[1];
	        }
	        
	        try
	        {
		        desc = CloudSave_Utils.DecodeBase64(parts[2]);
	        }
	        catch (System.Exception)
	        {
		        desc = parts[2];
	        }
	        
	        // The label is refreshed after loading.
	        UpdateTitle();
        }
    }
}
