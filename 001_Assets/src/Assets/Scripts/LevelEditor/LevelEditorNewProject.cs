/*
 * Handles the new-project form. Create trims and validates the name, then clears the input and
 * creates either a standard campaign, numbered one past the highest existing campaign resource, or
 * a regular project.
 */
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorNewProject : Window
    {
        [SerializeField] private MUI_InputText inputName;
        [SerializeField] private TextMesh validationLabel;
        [SerializeField] private CloudSave_Checkbox checkboxStandard;
        
        private bool isStandard;
        
        public override void Show()
        {
            base.Show();
            validationLabel.gameObject.SetActive(false);
            // Only the checkbox is reset here; isStandard changes only through
            // SetStandardCampaign.
            checkboxStandard.isChecked = false;
        }

        internal void Create()
        {
            string name = inputName.text.Trim();
            // An invalid name keeps the typed text and shows the error.
            if(!Validate(name)) return;
            
            inputName.text = string.Empty;
            
            if (isStandard)
            {
                Project.CreateInternal(name, GetNextUID());
                
                return;
            }
            
            Project.Create(name);
        }

        private bool Validate(string name)
        {
            // The name rules are checked first, then the input's size limit.
            if (!ProjectUtility.IsValidName(name, out string error))
            {
                validationLabel.text = error;
                
                validationLabel.gameObject.SetActive(true);
                
                return false;
            }

            if (inputName.IsSizeLimitExceeded())
            {
                validationLabel.text = Trl.Get("tNameTooLong");
                
                validationLabel.gameObject.SetActive(true);

                return false;
            }
            
            validationLabel.gameObject.SetActive(false);
            
            return true;
        }

        internal void SetStandardCampaign(bool set)
        {
            isStandard = set;
        }
        
        private string GetNextUID()
        {
            // Each campaign asset name must be an integer, or int.Parse throws. Names 3 and 7 give
            // "8"; no assets gives "1".
            TextAsset[] txt = Resources.LoadAll<TextAsset>("LOGIC/Campaigns");
            
            int id = 0;

            for (int i = 0; i < txt.Length; i++)
            {
                id = math.max(id, int.Parse(txt[i].name));
            }

            return (id + 1).ToString();
        }
    }
}
