// Stand-in for Rewired (input devices): input actions (name and descriptive names), registered by the InputManager component.
namespace Rewired
{
	public class InputAction
	{
		string _name;
		string _descriptiveName;
		string _positiveDescriptiveName;
		string _negativeDescriptiveName;

		public int id { get; }
		public string name => _name;
		public string descriptiveName => _descriptiveName;
		public string positiveDescriptiveName => _positiveDescriptiveName;
		public string negativeDescriptiveName => _negativeDescriptiveName;

		internal InputAction(int id, string name)
		{
			this.id = id;
			_name = name;
			_descriptiveName = name;
			_positiveDescriptiveName = "";
			_negativeDescriptiveName = "";
		}
	}
}
