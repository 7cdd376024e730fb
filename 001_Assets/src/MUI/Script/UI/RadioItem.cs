/*
 * A Button inside a RadioGroup. Click runs the base delegate and then notifies the group, and
 * SetItemState switches its background between the Active and Normal state materials.
 */
using UnityEngine;

namespace UI
{
	[AddComponentMenu("MUI/Radio item")]
	public class RadioItem : Button {

		//----------------MEMBERS----------------

		private RadioGroup group;


		//----------------PUBLIC METHODS----------------

		public void RegisterGroup(RadioGroup group){
			this.group = group;
		}

		public void SetItemState(bool activeState){
			Init();
			if (activeState)
				InteractionUtility.Set(this, InteractionState.Active);
			else
				InteractionUtility.Set(this, InteractionState.Normal);
		}

		public override void Click()
		{
			base.Click();
			group.ItemClicked(this);
		}

	}
}
