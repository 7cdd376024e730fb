/*
 * A Window subclass with no behaviour of its own.
 */
using UnityEngine;

namespace LevelEditor {
	public class LevelEditorHelp : Window {


		void Start() { 

		}
	}
}
