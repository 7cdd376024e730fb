/*
 * Models one delivery route that carries a single ware from one station to another, with an on/off
 * switch and the amount being shipped. Each Process call either follows a shipment in flight or,
 * when the route is idle and active, tries to start one. Starting takes 10 to 20 units from the
 * source shop and spawns a player transport fleet aimed at the destination. It sometimes also
 * spawns a pirate fleet chasing the transport. An amount above zero means a shipment is under way,
 * and it returns to zero on delivery, loss or a vanished fleet. Routes persist as '@'-separated
 * strings.
 */
using System;
using UnityEngine;

public class TransportLine
{
	string from;
	string to;
	string fleetID;
	eWare ware;
	bool isActive;
	/// <summary>
	/// Units in transit; zero means no shipment, which GetFleetID and Process rely on.
	/// </summary>
	int amount;
	
	public TransportLine( string save )
	{
		LoadFromString( save );
	}
	
	public TransportLine( string idFrom, string idTo, eWare ware )
	{
		this.ware = ware;
		from      = idFrom;
		to        = idTo;
		isActive  = false;
		amount    = 0;
	}
	
	public bool IsEqual( string idFrom, string idTo, eWare ware )
	{
		return	(this.ware == ware) &&
				(idFrom == from ) &&
				(idTo == to);
	}
	
	public bool IsActive()
	{
		return isActive;
	}
	
	public void Switch()
	{
		isActive = !isActive;
	}
	
	public eWare Getware()
	{
		return this.ware;
	}
	
	public string GetFrom()
	{
		return from;
	}
	
	public string GetTo()
	{
		return to;
	}
	
	public int GetAmount()
	{
		return amount;
	}
	
	public string GetFleetID()
	{
		// With nothing shipped there is no transport fleet, so the id is empty. Example: from A to
		// B with ware 3 gives _TF_A_B_3.
		if (amount < 1)
			return "";
		
		return "_TF_" + from + "_" + to + "_" + ((int)ware).ToString();
	}
	
	public string GetPirateFleetID()
	{
		return GetFleetID() + "_pirates";
	}
	
	public string GetSaveString()
	{
		// The format is from@to@ware@active[@amount], for example A@B@3@1@15. The amount part is
		// left out when it is zero.
		string s = from + "@" + to + "@" + ((int)ware).ToString() + "@" + ((isActive)?"1":"0");
		if (amount > 0)
			s += "@" + amount.ToString();
		return s;
	}
	
	void LoadFromString( string s )
	{
		// Expects at least four fields as written by GetSaveString; a missing fifth field means
		// nothing is in transit.
		string[] a = s.Split('@');
		this.from = a[0];
		this.to = a[1];
		this.ware = (eWare) int.Parse(a[2]);
		this.isActive = (a[3] == "1");
		
		if (a.Length > 4)
			this.amount = int.Parse(a[4]);
		 else
			amount = 0;
	}
	
	public void Process()
	{
		// A shipment already in flight is followed to its end even after the route is switched
		// off.
		if (amount > 0) {
			ProcessFleetInTransit();
			return;
		}
		
		if (!isActive)
			return;
		
		ProcessTryStartFleet();
	}
	
	void ProcessTryStartFleet()
	{
		Shop shop = ShopManager.GetShop( this.from );
		if (shop == null)
			return;
		
		Fleet from = FleetManager.GetFleetByID( this.from );
		if (from == null)
			return;

		Fleet to = FleetManager.GetFleetByID( this.to );
		if (to == null)
			return;
		
		// Waits until the source holds at least 10 units, then ships at most 20; for example, 35
		// in stock ships 20 and leaves 15.
		if (shop.GetNum(ware) < 10)
			return;
		
		amount = shop.GetNum(ware);
		if (amount > 20)
			amount = 20;
		
		// Stock is taken before the fleet check, so if a fleet with this id already exists, the
		// goods ride with that fleet.
		shop.Add( ware, -amount );
		
		Fleet tf = FleetManager.GetFleetByID( GetFleetID() );
		if (tf != null)
			return;
		
		// The fleet is created while the default star system is temporarily the current one, and
		// the old default is restored afterwards.
		string ds = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem( SpaceMap.GetCurrentStarSystem().id );
		
		tf = new Fleet( GetFleetID(), from.GetPosition(), eFleetState.known );
		FleetManager.Add( tf );
		
		SpaceMap.SetDefaultStarSystem(ds);
		
		tf.SetNation( eNation.player );
		tf.AddShips( ShipsManager.GetTransporterID(),1,-1 );
		tf.FlyToFleet( this.to );
		tf.SetName( Trl.GetFormat("tTransportFleetName", Ware.GetWareName( ware ) ) );
		tf.Move( 1.0f );
		
		// Only one pirate ambush may exist across all routes. Otherwise a new shipment has a 1 in
		// 8 chance, because Range(0,8) returns 0 to 7.
		if (TransportLines.piratesPresent)
			return;
		
		if (UnityEngine.Random.Range( 0,8 ) > 0)
			return;

		ds = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem( SpaceMap.GetCurrentStarSystem().id );
		
		// Pirates appear near the midpoint between the transport and its destination, shifted by
		// up to 500 in x and y.
		Vector3 pp = (to.GetPosition() + tf.GetPosition()) * 0.5f + new Vector3(UnityEngine.Random.Range( -500,500 ),UnityEngine.Random.Range( -500,500 ), 0);
		Fleet pf = new Fleet( GetPirateFleetID(), pp, eFleetState.known );
		FleetManager.Add( pf );
		
		SpaceMap.SetDefaultStarSystem(ds);
		
		pf.SetNation( eNation.pirates );
		QuestHelper.FillRandomFighters( pf );
		QuestHelper.FillRandomFighters( pf );
		pf.FlyToFleet( GetFleetID() );
		pf.SetName( Trl.Get("tTransportFleetPiratesName") );
		pf.Move( 1.0f );
		
		FleetMapSelection.Add( GetPirateFleetID() );
		
		Dialogue.Show( Trl.GetFormat("tD_TransportFleetPirates", to.GetMyName() ), null );
		TransportLines.piratesPresent = true;
	}
	
	void ProcessFleetInTransit()
	{
		// The transport may be in another star system, in which case the shipment keeps waiting.
		// The amount is dropped only if the fleet is found nowhere.
		Fleet tf = FleetManager.GetFleetByID( GetFleetID() );
		if (tf == null) {
			tf = FleetManager.GetFleetFromAllSystems( GetFleetID() );
			if (tf == null)
				amount = 0;
			return;
		}
		
		Fleet to = FleetManager.GetFleetByID( this.to );
		// If the destination is gone, the cargo is lost together with the transport.
		if (to == null) {
			amount = 0;
			tf.Delete();
			return;
		}
			
		// More than 50 units away counts as still travelling; 50 or less counts as arrival.
		if (tf.DistanceTo( to.GetPosition() ) > 50)
		{
			Fleet pf = FleetManager.GetFleetByID( GetPirateFleetID() );
			if (pf == null)
				return;
			
			// Sets the shared flag again on every tick the ambush exists, including after
			// TransportLines clears it at start.
			TransportLines.piratesPresent = true;
			
			// Pirates within 10 units of the transport destroy it; both fleets and the cargo are
			// removed.
			if (pf.DistanceTo( tf.GetPosition() ) > 10f)
				return; 
			
			// destroy a transport
			tf.Delete();
			pf.Delete();
			
			FleetMapSelection.Remove( GetPirateFleetID() );
			
			Dialogue.Show( Trl.GetFormat("tD_TransportFleetDestroyed", to.GetMyName(), amount.ToString(), Ware.GetWareName(ware) ), null );
			
			amount = 0;
			return;
		}
		
		// On arrival, removes the transport and any pursuing pirates, then credits the cargo to
		// the destination shop, creating the shop if needed.
		tf.Delete();
		
		Fleet pf2 = FleetManager.GetFleetByID( GetPirateFleetID() );
		if (pf2 != null)
			pf2.Delete();
		
		Shop shop = ShopManager.GetShop( this.to );
		if (shop == null)
			shop = ShopManager.AddShop( this.to );
		
		shop.Add( ware, amount );
		amount = 0;		
	}
	
	public bool HasPirates()
	{
		Fleet fleet = FleetManager.GetFleetByID( GetPirateFleetID() );
		return (fleet != null);
	}
	
	public string GetLogText()
	{
		Fleet fleet = FleetManager.GetFleetByID( GetPirateFleetID() );
		return "- " + Trl.Get("tTransportLog");
	}
}
