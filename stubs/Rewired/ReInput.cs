// Stand-in for Rewired (input devices): ReInput, players and actions. No joystick is attached and no controller map is loaded,
// so every action reads idle; the game reads keyboard and mouse through UnityEngine.Input itself.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly MappingHelper mapping = new MappingHelper();

		public class PlayerHelper
		{
			readonly List<Player> list = new List<Player>();

			public Player GetPlayer(int playerId)
			{
				while (list.Count <= playerId)
					list.Add(new Player(list.Count));
				return list[playerId];
			}
		}

		public class MappingHelper
		{
			readonly List<InputAction> actions = new List<InputAction>();

			public InputAction GetAction(string actionName) => actions.Find(a => a.name == actionName);

			internal void AddAction(string actionName)
			{
				if (GetAction(actionName) == null)
					actions.Add(new InputAction(actions.Count, actionName));
			}
		}
	}

	public class Player
	{
		public int id { get; }
		public ControllerHelper controllers { get; }

		internal Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper(id == 0);
		}

		// An action's value comes from the element maps of attached controllers: there are none, so it is idle and has no input source.
		public float GetAxis(string actionName) => 0f;
		public bool GetButton(string actionName) => false;
		public bool GetButtonDown(string actionName) => false;
		public bool IsCurrentInputSource(string actionName, ControllerType controllerType) => false;

		// Vibration drives joystick motors; no joystick is attached (ControllerInput checks for one first).
		public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
		{
		}

		public class ControllerHelper
		{
			// Player 0 owns the system keyboard and mouse, as Rewired assigns them on start.
			public bool hasKeyboard { get; set; }
			public bool hasMouse { get; set; }
			public Mouse Mouse { get; } = new Mouse(3);
			public IList<Joystick> Joysticks { get; } = new List<Joystick>();
			public int joystickCount => Joysticks.Count;
			public MapHelper maps { get; } = new MapHelper();

			internal ControllerHelper(bool systemDevices)
			{
				hasKeyboard = systemDevices;
				hasMouse = systemDevices;
			}
		}

		// Controller maps come from Rewired's editor data, which the stand-in does not have: the list stays empty.
		public class MapHelper
		{
			readonly List<ControllerMap> list = new List<ControllerMap>();

			public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId)
			{
				foreach (ControllerMap m in list)
					if (m.controllerType == controllerType && m.categoryId == categoryId)
						m.enabled = state;
			}

			public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName, bool skipDisabledMaps)
			{
				InputAction action = ReInput.mapping.GetAction(actionName);
				return list.Where(m => action != null && (m.enabled || !skipDisabledMaps)).SelectMany(m => m.AllMaps).Where(e => e.actionId == action.id);
			}

			public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
				=> ElementMapsWithAction(actionName, skipDisabledMaps).FirstOrDefault(e => e.controllerMap.controllerType == controllerType);

			public ActionElementMap GetFirstAxisMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
				=> ElementMapsWithAction(actionName, skipDisabledMaps).FirstOrDefault(e => e.controllerMap.controllerType == controllerType && e.elementType == ControllerElementType.Axis);
		}
	}
}
