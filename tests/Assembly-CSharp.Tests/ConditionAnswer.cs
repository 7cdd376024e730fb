using UnityEngine;

namespace GameTests
{
	// A script of the scene that answers a ShowWhenScriptCondition callback.
	public class ConditionAnswer : MonoBehaviour
	{
		public bool on;

		/// <summary>
		/// Answers with the field's value at the time of the call, so a test can flip it between
		/// checks.
		/// </summary>
		void IsOfferOn(ShowWhenScriptConditionResult res) => res.ret = on;
	}
}
