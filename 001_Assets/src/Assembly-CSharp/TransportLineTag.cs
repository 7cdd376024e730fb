/*
 * Shows one transport route as a UI row: Setup stores the route and prints it, and Activate
 * toggles the route and prints again. When a shipment is under way, the text names the amount, the
 * ware and both stations. It then appends the state: inactive, or for active routes either in
 * transit or waiting, depending on whether the transport fleet exists in any star system.
 */
using UnityEngine;

public class TransportLineTag : MonoBehaviour
{
	public TextMesh description;
	public TextMesh button;
	
	TransportLine transportLine;
	
	public void Setup( TransportLine tl )
	{
		transportLine = tl;
		Print();
	}
	
	void Print()
	{
		Fleet from = FleetManager.GetFleetFromAllSystems( transportLine.GetFrom() );
		Fleet to = FleetManager.GetFleetFromAllSystems( transportLine.GetTo() );
		// If either station is missing from every system, the row shows a fixed error text, and
		// the state is still appended.
		if (from == null || to == null) {
			description.text = "Error obtaining data";
		} else {
			if (transportLine.GetAmount() > 0) {
				description.text = Trl.GetFormat( "tTransportLineDescr", transportLine.GetAmount().ToString(), Ware.GetWareName( transportLine.Getware() ), "<color=white>" + from.GetMyName() + "</color>", "<color=white>" + to.GetMyName() + "</color>" );
			} else {
				description.text = Trl.GetFormat( "tTransportLineDescrNotActive", "", Ware.GetWareName( transportLine.Getware() ), "<color=white>" +from.GetMyName() + "</color>", "<color=white>" + to.GetMyName() + "</color>" );
			}
		}
		
		if (!transportLine.IsActive()) {
			button.text = Trl.Get("tInactive");
			description.text += " " + button.text;
		} else {
			button.text = "<color=#88FF88>" + Trl.Get("tActiveCap") + "</color>";
			if (FleetManager.GetFleetFromAllSystems( transportLine.GetFleetID() ) != null) {
				description.text += " " + Trl.Get("tTransportLineStateInTransit");
			} else {
				description.text += " " + Trl.Get("tTransportLineStateWaiting");
			}
		}
	}
	
	void Activate()
	{
		transportLine.Switch();
		Print();
	}
}
