/*
 * Fills three status labels for the current project each time the object is enabled, and clears
 * them when no project is loaded. A standard campaign shows no publish status. It gets a read-only
 * suffix and status outside the editor, or when TestingHelper asks for read-only testing. A social
 * campaign takes both status lines from CampaignData.GetSocialCampaignInfo.
 */
using UnityEngine;

namespace LevelEditor
{
public class LevelEditorProjectStatus : MonoBehaviour
{
    [SerializeField] private TextMesh projectLabel;
    [SerializeField] private TextMesh projectStatus;
    [SerializeField] private TextMesh publishStatus;

    private void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        if (Project.Current == null)
        {
            projectLabel.text = "";
            projectStatus.text = "";
            publishStatus.text = "";
            return;
        }

        projectLabel.text = Project.Current.Name;

        if (Project.Current.campaignData.type == Campaign.Type.Standard)
        {
            if (!Platform.editor || (TestingHelper.instance != null && TestingHelper.instance.testReadonlyInEditor))
            {
                projectLabel.text += " " + Trl.Get("tEditorHNGProjectSuffix");
                projectStatus.text = Trl.Get("tEditorProjectStatusReadOnly");
            }
            else
            {
                projectStatus.text = "";
            }
            publishStatus.text = "";
        }
        else
        {
            string CID;
            bool isReady, isPublished, isChanging, isTestedDone;
            CampaignData.GetSocialCampaignInfo(Project.Current.ID, out CID,
                out isReady, out isPublished, out isChanging, out isTestedDone);

            // Changing is checked before published, so a published campaign with pending changes
            // shows the changing status.
            if (isChanging)
            {
                projectStatus.text = Trl.Get("tEditorProjectStatusPublishedChanging");
            }
            else if (isPublished)
            {
                projectStatus.text = Trl.Get("tEditorProjectStatusPublished");
            }
            else
            {
                projectStatus.text = Trl.Get("tEditorProjectStatusInDevelopment");
            }

            // An untested campaign shows the test-first note in every state, ahead of the
            // published-and-changing note.
            if (!isTestedDone)
            {
                publishStatus.text = Trl.Get("tEditorPublishStatusTestItFirst");
            }
            else if (isPublished && isChanging)
            {
                publishStatus.text = Trl.Get("tEditorPublishStatusPublishedChanging");
            }
            else
            {   
                publishStatus.text = "";
            }
        }

        // DontRequireReceiver lets labels without a TextChanged handler update without an error.
        // The early return above skips these calls.
        projectLabel.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        projectStatus.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        publishStatus.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
    }
}
}
