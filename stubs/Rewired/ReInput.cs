// Stand-in for Rewired (input devices): ReInput, players and actions. The Input Manager's data gives player 0 its keyboard and mouse
// maps; an action's value comes from the elements bound to it, read through UnityEngine.Input. No joystick is attached.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly MappingHelper mapping = new MappingHelper();
		static InputManager manager;

		// The Input Manager starts Rewired: its actions, and player 0 assigned the system keyboard and mouse with their maps.
		internal static void Initialize(InputManager inputManager)
		{
			manager = inputManager;
			players.Clear();
			mapping.Clear();
			foreach (string a in inputManager.actions)
				mapping.AddAction(a);
			Player.ControllerHelper controllers = players.GetPlayer(0).controllers;
			foreach (InputManager.MapData map in inputManager.keyboardMaps)
				controllers.maps.Add(controllers.Keyboard, map, controllers.Keyboard.MapElement);
			foreach (InputManager.MapData map in inputManager.mouseMaps)
				controllers.maps.Add(controllers.Mouse, map, controllers.Mouse.MapElement);
		}

		// Rewired shuts down with its Input Manager.
		internal static void Shutdown(InputManager inputManager)
		{
			if (manager != inputManager)
				return;
			manager = null;
			players.Clear();
			mapping.Clear();
		}

		public class PlayerHelper
		{
			readonly List<Player> list = new List<Player>();

			public Player GetPlayer(int playerId)
			{
				while (list.Count <= playerId)
					list.Add(new Player(list.Count));
				return list[playerId];
			}

			internal void Clear() => list.Clear();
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

			internal void Clear() => actions.Clear();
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

		// An action's value: of the elements bound to it in the enabled maps of the player's controllers, the one pushed furthest.
		public float GetAxis(string actionName)
		{
			float value = 0f;
			foreach (ActionElementMap e in ActiveElementMaps(actionName))
			{
				float v = e.Value();
				if (Mathf.Abs(v) > Mathf.Abs(value))
					value = v;
			}
			return value;
		}

		public bool GetButton(string actionName) => ActiveElementMaps(actionName).Any(e => e.Value() != 0f);
		public bool GetButtonDown(string actionName) => ActiveElementMaps(actionName).Any(e => e.controllerMap.controller.GetButtonDown(e));
		public bool IsCurrentInputSource(string actionName, ControllerType controllerType)
			=> ActiveElementMaps(actionName).Any(e => e.controllerMap.controllerType == controllerType && e.Value() != 0f);

		IEnumerable<ActionElementMap> ActiveElementMaps(string actionName)
			=> controllers.maps.ElementMapsWithAction(actionName, true).Where(e => controllers.IsAssigned(e.controllerMap.controller));

		// Vibration drives joystick motors; no joystick is attached (ControllerInput checks for one first).
		public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
		{
		}

		public class ControllerHelper
		{
			// Player 0 owns the system keyboard and mouse, as Rewired assigns them on start.
			public bool hasKeyboard { get; set; }
			public bool hasMouse { get; set; }
			internal Keyboard Keyboard { get; } = new Keyboard();
			public Mouse Mouse { get; } = new Mouse(3);
			public IList<Joystick> Joysticks { get; } = new List<Joystick>();
			public int joystickCount => Joysticks.Count;
			public MapHelper maps { get; } = new MapHelper();

			internal ControllerHelper(bool systemDevices)
			{
				hasKeyboard = systemDevices;
				hasMouse = systemDevices;
			}

			internal bool IsAssigned(Controller controller)
				=> controller.type == ControllerType.Keyboard ? hasKeyboard : controller.type == ControllerType.Mouse ? hasMouse : Joysticks.Contains(controller as Joystick);
		}

		// The player's controller maps, loaded from the Input Manager's data.
		public class MapHelper
		{
			readonly List<ControllerMap> list = new List<ControllerMap>();

			internal void Add(Controller controller, InputManager.MapData data, Func<ControllerMap, int, string, Pole, ActionElementMap> bind)
			{
				ControllerMap map = new ControllerMap(controller, data.categoryId);
				foreach (InputManager.ElementData e in data.elements)
					map.AllMaps.Add(bind(map, ReInput.mapping.GetAction(e.action).id, e.element, e.axisContribution));
				list.Add(map);
			}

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
