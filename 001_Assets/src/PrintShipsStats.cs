/*
 * Declares a static, parameterless debug statistics entry point for ships.
 */
using UnityEngine;

class PrintShipsStats {

	public static void PrintDebugStats (){
	}

}
