/*
 * Inspector that maps three checkboxes onto the bit flags of the jobs-setup action. Show reads
 * each flag into its checkbox. Each check handler sets or clears one bit and marks the node dirty.
 */
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_SetupJobs : LogicEditorInspector
	{
		[SerializeField]
		private TextMesh tmTitle;

		[SerializeField]
		private MUI_Checkbox cbSecurity;

		[SerializeField]
		private MUI_Checkbox cbSyndicate;

		[SerializeField]
		private MUI_Checkbox cbTransCorp;

		private A_SetupJobs action;

		protected override System.Type InspectingType => typeof(A_SetupJobs);

		public override void Show(object obj)
		{
			base.Show();

			action = (A_SetupJobs)obj;

			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);

			// HasFlag tests each job type on its own, so any mix of the three can be shown.
			cbSecurity.Set(action.jobType.HasFlag(A_SetupJobs.JobType.DeltaSecurity));
			cbSyndicate.Set(action.jobType.HasFlag(A_SetupJobs.JobType.Syndicate));
			cbTransCorp.Set(action.jobType.HasFlag(A_SetupJobs.JobType.TransCorp));
		}

		internal void CheckSecurity(bool check)
		{
			// Checking ORs the flag in; unchecking ANDs with the complement of 0x01, which clears
			// that bit and keeps the others.
			if (check)
				action.jobType |= A_SetupJobs.JobType.DeltaSecurity;
			else
				action.jobType &= (A_SetupJobs.JobType)~0x01;

			SetDirty();
		}

		internal void CheckSyndicate(bool check)
		{
			// Unchecking clears only the 0x02 bit.
			if (check)
				action.jobType |= A_SetupJobs.JobType.Syndicate;
			else
				action.jobType &= (A_SetupJobs.JobType)~0x02;

			SetDirty();
		}

		internal void CheckTransCorp(bool check)
		{
			// Unchecking clears only the 0x04 bit.
			if (check)
				action.jobType |= A_SetupJobs.JobType.TransCorp;
			else
				action.jobType &= (A_SetupJobs.JobType)~0x04;

			SetDirty();
		}
	}
}
