// Stand-in for Rewired (input devices): controllers, controller maps and action element maps. The system keyboard and mouse are
// read through UnityEngine.Input; no joystick is attached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

	public enum ControllerElementType { Axis, Button }

	public enum Pole { Positive, Negative }

	public abstract class Controller
	{
		public abstract ControllerType type { get; }
		public IList<IControllerTemplate> Templates { get; } = new List<IControllerTemplate>();
		public int templateCount => Templates.Count;

		// The element's value now (a button 0 or 1, an axis -1..1) and whether a button went down this frame; a joystick's
		// elements read idle, since no device is attached here.
		internal virtual float GetValue(ActionElementMap element) => 0f;
		internal virtual bool GetButtonDown(ActionElementMap element) => false;
	}

	// The keyboard's element identifier names are Unity's key names with spaces ("Left Shift" is KeyCode.LeftShift).
	public class Keyboard : Controller
	{
		public override ControllerType type => ControllerType.Keyboard;

		// The element bound by an element map of the Input Manager's data, found by its element identifier name.
		internal ActionElementMap MapElement(ControllerMap map, int actionId, string elementName, Pole axisContribution)
		{
			KeyCode key = Enum.Parse<KeyCode>(elementName.Replace(" ", ""));
			return new ActionElementMap(map, actionId, (int)key, elementName, ControllerElementType.Button, axisContribution);
		}

		// a key's element identifier id is its KeyCode
		internal override float GetValue(ActionElementMap element) => Input.GetKey((KeyCode)element.elementIdentifierId) ? 1f : 0f;
		internal override bool GetButtonDown(ActionElementMap element) => Input.GetKeyDown((KeyCode)element.elementIdentifierId);
	}

	// Rewired's mouse elements by id: the X and Y axes and the wheel (moved this frame), then the buttons.
	public class Mouse : Controller
	{
		static readonly string[] elements = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Mouse Button 3" };
		static readonly string[] unityAxes = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
		const int firstButtonId = 3;

		public override ControllerType type => ControllerType.Mouse;
		public int buttonCount { get; }

		public Mouse(int buttonCount) { this.buttonCount = buttonCount; }

		internal ActionElementMap MapElement(ControllerMap map, int actionId, string elementName, Pole axisContribution)
		{
			int id = Array.IndexOf(elements, elementName);
			return new ActionElementMap(map, actionId, id, elementName, id < firstButtonId ? ControllerElementType.Axis : ControllerElementType.Button, axisContribution);
		}

		internal override float GetValue(ActionElementMap element)
		{
			int id = element.elementIdentifierId;
			return id >= firstButtonId ? (Input.GetMouseButton(id - firstButtonId) ? 1f : 0f) : Input.GetAxis(unityAxes[id]);
		}

		internal override bool GetButtonDown(ActionElementMap element)
			=> element.elementIdentifierId >= firstButtonId && Input.GetMouseButtonDown(element.elementIdentifierId - firstButtonId);
	}

	public class Joystick : Controller
	{
		public override ControllerType type => ControllerType.Joystick;
		public Guid hardwareTypeGuid { get; }
		public int vibrationMotorCount { get; }
		public bool supportsVibration => vibrationMotorCount > 0;

		public Joystick(Guid hardwareTypeGuid, int vibrationMotorCount)
		{
			this.hardwareTypeGuid = hardwareTypeGuid;
			this.vibrationMotorCount = vibrationMotorCount;
		}
	}

	public class ControllerMap
	{
		public Controller controller { get; }
		public ControllerType controllerType => controller.type;
		public int categoryId { get; }
		public bool enabled { get; set; } = true;
		public List<ActionElementMap> AllMaps { get; } = new List<ActionElementMap>();

		public ControllerMap(Controller controller, int categoryId)
		{
			this.controller = controller;
			this.categoryId = categoryId;
		}
	}

	public class ActionElementMap
	{
		public ControllerMap controllerMap { get; }
		public int actionId { get; }
		public int elementIdentifierId { get; }
		public string elementIdentifierName { get; }
		public ControllerElementType elementType { get; }
		public Pole axisContribution { get; }

		public ActionElementMap(ControllerMap controllerMap, int actionId, int elementIdentifierId, string elementIdentifierName, ControllerElementType elementType, Pole axisContribution)
		{
			this.controllerMap = controllerMap;
			this.actionId = actionId;
			this.elementIdentifierId = elementIdentifierId;
			this.elementIdentifierName = elementIdentifierName;
			this.elementType = elementType;
			this.axisContribution = axisContribution;
		}

		// What the element gives its action: an axis its own value, a button 1 signed by its contribution (0 when up).
		internal float Value()
		{
			float value = controllerMap.controller.GetValue(this);
			return elementType == ControllerElementType.Axis || axisContribution == Pole.Positive ? value : -value;
		}
	}

	public interface IControllerTemplateElement
	{
		int id { get; }
	}

	public struct ControllerTemplateElementTarget
	{
		public IControllerTemplateElement element;
	}

	public interface IControllerTemplate
	{
		Guid typeGuid { get; }
		int GetElementTargets(ActionElementMap elementMap, IList<ControllerTemplateElementTarget> results);
	}
}
