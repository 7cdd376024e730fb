/*
 * Holds the static list of all transport routes and runs them. One frame after start, it creates
 * routes between every pair of neutral hangar stations where one produces a ware the other
 * demands. It then drops routes that no longer match and carry nothing. After two seconds it
 * processes every route once, deletes finished transport fleets and refreshes the quest log. The
 * list and the pirate flag are shared statics, saved as '|'-terminated route strings and rebuilt
 * by LoadFromString.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransportLines : MonoBehaviour
{
	static List<TransportLine> lines;
	/// <summary>
	/// True while a pirate ambush is active; TransportLine reads it to allow only one ambush at a
	/// time.
	/// </summary>
	public static bool 	piratesPresent;
	
	public static List<TransportLine> GetLines()
	{
		return lines;
	}
	
	public static void Reset()
	{
		lines = null;
		piratesPresent = false;
	}
	
	public static bool HasPirates()
	{
		if (lines == null)
			return false;
		
		foreach(TransportLine t in lines)
		{
			if (t.HasPirates())
				return true;
		}
		
		return false;
	}
	
	public static string GetQuestLogText()
	{
		if (lines == null)
			return "";
		
		string s = "";
		foreach(TransportLine t in lines)
		{
			if (t.HasPirates())
			  s += t.GetLogText() + "\n";
		}
		
		return s;
	}
	
	
	IEnumerator Start()
	{
		yield return null;			
		FindAndAddNewLines();
		RemoveInvalidatedLines();
		yield return new WaitForSeconds( 2.0f ); // wait for fleet distances
		// Cleared just before Process, so only routes whose pirate fleet still exists set it
		// again.
		piratesPresent = false;
		Process();
	}
	
	void RemoveEmptyFleets()
	{
		Fleet[] all = FleetManager.GetAllFleets();
		foreach(Fleet f in all)
		{
			if (f == null)
				continue;

			// Pirate fleet ids also start with _TF_, so they are swept by the same rule as
			// transports.
			if (!f.GetID().StartsWith("_TF_"))
				continue;
			
			// A fleet is kept only while its destination exists and is more than 1 unit away. No
			// destination, a missing destination or arrival deletes it.
			if (f.GetDestFleetID() != "") {
				Fleet toFleet = FleetManager.GetFleetByID( f.GetDestFleetID() );
				if (toFleet != null)
					if (f.DistanceTo( toFleet.GetPosition() ) > 1.0f)
					  continue;
			}
			
			Debug.Log("<color=red>Remove fleet: " + f.GetID() + "  " + f.GetMyName() + "</color>");
			f.Delete();
		}
	}	
	
	public void Process()
	{
		if (lines == null)
			return;
		
		foreach(TransportLine l in lines)
		{
			l.Process();
		}
		
		RemoveEmptyFleets();
		
		Mission.UpdateQuestLog();
	}
	
	void FindAndAddNewLines()
	{
		Fleet[] all = FleetManager.GetAllFleets();
		// Candidates are neutral fleets that have a hangar and a non-empty id.
		List<Fleet> stationsWithHangar= new List<Fleet>();
		foreach(Fleet f in all)
		{
			if (!f.HasHangar())
				continue;
			
			if (f.GetID() == "")
				continue;
			
			if (f.GetNation() != eNation.neutral)
				continue;
				
			stationsWithHangar.Add( f );
		}
		
		if (stationsWithHangar.Count < 2)
			return;
		
		// Each unordered pair is visited once and checked in both directions; for example, 3
		// stations give pairs 0-1, 0-2 and 1-2, which make six directional checks.
		for(int i = 0; i < stationsWithHangar.Count - 1; i++ )
		{
			int[] demandFrom = new int[ (int)eWare.num ];
			int[] prodFrom = new int[ (int)eWare.num ];
			int[] demandTo = new int[ (int)eWare.num ];
			int[] prodTo = new int[ (int)eWare.num ];
			
			string idFrom = stationsWithHangar[i].GetID();
			FactoryManager.FillDemandArray( idFrom, ref prodFrom, ref demandFrom );
			
			for(int j = i + 1; j < stationsWithHangar.Count; j++ )
			{
				string idTo = stationsWithHangar[j].GetID();
				FactoryManager.FillDemandArray( idTo, ref prodTo, ref demandTo );
				
				TryAddNewTransportLine( idFrom, idTo, ref prodFrom , ref demandTo  );
				TryAddNewTransportLine( idTo, idFrom, ref prodTo , ref demandFrom  );
			}
		}
	}
	
	void RemoveInvalidatedLines()
	{
		if (lines == null)
			return;
		
		// Walks backwards so RemoveAt does not skip the entry after a removed one.
		for(int i = lines.Count - 1; i >=0; i-- )
		{		
			int[] demandFrom = new int[ (int)eWare.num ];
			int[] prodFrom = new int[ (int)eWare.num ];
			int[] demandTo = new int[ (int)eWare.num ];
			int[] prodTo = new int[ (int)eWare.num ];
			FactoryManager.FillDemandArray( lines[i].GetFrom(), ref prodFrom, ref demandFrom );
			FactoryManager.FillDemandArray( lines[i].GetTo(), ref prodTo, ref demandTo );
			
			// A route is removed only when its ware is no longer produced at the source or
			// demanded at the destination, nothing is in transit, and no fleet with its id exists.
			if (prodFrom[ (int)lines[i].Getware() ] == 0 || demandTo[ (int)lines[i].Getware() ] == 0) {
				if (lines[i].GetAmount() == 0) {
					if (FleetManager.GetFleetByID( lines[i].GetFleetID() ) == null ) {
						Debug.Log("<color=red>Remove line: " + lines[i].GetFrom() + " -> " + lines[i].GetTo() + "</color>");
						lines.RemoveAt(i);
					}
				}
			}
		}
	}
	
	void TryAddNewTransportLine( string idFrom, string idTo, ref int[] productionFrom, ref int[] demandTo  )
	{
		for(int ware = 0; ware < (int)eWare.num; ware++)
		{
			if (productionFrom[ware] > 0 && demandTo[ware] > 0) {
				AddNewTransportLine( idFrom, idTo, (eWare) ware );
			}
		}
	}
	
	void AddNewTransportLine( string idFrom, string idTo, eWare ware )
	{
		// A route with the same source, destination and ware is not added twice.
		if (HasLine( idFrom, idTo, ware ))
			return;
		
		AddLine( new TransportLine( idFrom, idTo, ware ));
	}
	
	bool HasLine( string idFrom, string idTo, eWare ware )
	{
		if (lines == null)
			return false;
		
		foreach(TransportLine t in lines)
		{
			if (t.IsEqual( idFrom, idTo, ware))
				return true;
		}
		
		return false;
	}
	
	void AddLine( TransportLine l )
	{
		if (lines == null)
			lines = new List<TransportLine>();
		
		lines.Add( l );
	}
	
	/// <summary>
	/// Each route string is followed by '|', so two routes give "a|b|". A missing or empty list
	/// saves as an empty string.
	/// </summary>
	public static string GetSaveString()
	{
		if (lines == null)
			return "";
		
		if (lines.Count < 1)
			return "";
		
		string s = "";
		foreach(TransportLine l in lines)
		{
			s += l.GetSaveString() + "|";
		}
		
		return s;
	}
	
	public static void LoadFromString( string s )
	{
		// Clearing first means an empty string leaves no routes at all.
		lines = null;
		if (s == "")
			return;
		
		lines = new List<TransportLine>();
		
		string[] t = s.Split('|');
		// Skips the last split piece, which is empty after the trailing '|'.
		for(int i = 0; i < t.Length -1; i++ )
		{
			lines.Add( new TransportLine( t[i] ) );
		}
	}
}
