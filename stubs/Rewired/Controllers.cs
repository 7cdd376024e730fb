// Stand-in for Rewired (input devices): controllers, controller maps and action element maps. No devices are attached.
using System;
using System.Collections.Generic;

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
	}

	public class Mouse : Controller
	{
		public override ControllerType type => ControllerType.Mouse;
		public int buttonCount { get; }

		public Mouse(int buttonCount) { this.buttonCount = buttonCount; }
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
