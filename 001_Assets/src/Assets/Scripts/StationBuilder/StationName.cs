/*
 * Fills its own TextMesh with the docked fleet's name and the linked type TextMesh with a
 * translated label for the fleet's kind. With no docked fleet it shows a generic station label and
 * a dash line, and fleet kinds outside the switch get an empty label.
 */
using UnityEngine;

public class StationName : MonoBehaviour
{
	void Start ()
	{
		TextMesh t = GetComponent< TextMesh >();
		Fleet f = FleetManager.GetFleetByID( Player.GetDockFleetID() );

		if (f == null)
		{
			if (t != null)
			{
				t.text = Trl.Get("tStation");
			}
			if (type != null)
			{
				type.text = "-----------------";
			}
			return;
		}
		eFleetType fType = f.GetFleetType();
		string typeName = "";

		switch ( fType )
		{
		case eFleetType.jumpGate:
			typeName = Trl.Get("tJumpGate");
			break;
		
		case eFleetType.station_B:
		case eFleetType.station_G:
		case eFleetType.station_A:
			typeName = Trl.Get("tStation");
			break;

		case eFleetType.outpost:
			typeName = Trl.Get("tOutpost");
			break;

		case eFleetType.carrier:
			// Carriers that hold a fuel ship are labelled as fuel ships instead.
			if (f.HasFuelShip())
			{
				typeName = Trl.Get("tFuelShip");
			}
			else
			{
				typeName = Trl.Get("tCarrier");
			}
			break;
		}

		if (type != null)
		{
			type.text = typeName;
		}
		if (t != null)
		{
			t.text = f.GetMyName();
		}
	}

	public TextMesh type;
}
