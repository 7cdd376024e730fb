/*
 * Keeps a static registry of jump gates keyed by fleet ID, each holding a price, a completion
 * percent and a parts count, and turns the registry into one string and back. Gates are written
 * one after another with a '|' after each, and fields within a gate are split by '@'; percent and
 * parts are written only for unfinished gates. Loading clears the list through Init and rebuilds
 * it from the string. Lookups return null until Add, Init or LoadFromString has created the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class JumpGates
{
	private static List<JumpGate> gates;

	public static JumpGate GetCurrent()
	{
		Fleet fleet = FleetManager.GetPlayerFleet();
		if( fleet == null )
			return null;

		// The player's fleet ID is the key, so the current gate is the one registered for that
		// fleet.
		return Get( fleet.GetID() );
	}

	public static void Add(JumpGate gate)
	{
		if (gates == null)
			Init();

		// Duplicates are detected by fleet ID alone; a second gate for the same fleet is logged
		// and dropped, not merged.
		foreach( JumpGate g in gates )
		{
			if (g.IsEqal(gate))
			{
				Debug.LogError("gate already addd: " + g.GetSaveString());
				return;
			}
		}
		gates.Add( gate );
	}


	static public string GetSaveString()
	{
		if( gates == null || gates.Count < 1 )
			return "";

		string result = "";
		foreach( JumpGate j in gates )
		{
			// Every entry gets a trailing '|', e.g. two gates give "a@5|b@7@40@2|".
			result += j.GetSaveString() + "|";
		}
		return result;
	}

	static public void LoadFromString( string s )
	{
		string[] split = s.Split('|');
		Init();
		// Stopping at Length-1 skips the empty piece after the trailing separator, so an empty
		// string yields no gates.
		for( int i = 0; i < split.Length-1; i++ )
		{
			gates.Add( new JumpGate(split[i]) );
		}
	}

	static public void Init()
	{
		if( gates != null)
			gates.Clear();
		else
			gates = new List<JumpGate>();

	}

	static public JumpGate Get( string fleetID )
	{
		if( gates == null )
			return null;

		foreach( JumpGate j in gates )
		{
			if (j.IsEqal(fleetID))
				return j;
		}
		return null;
	}
}

public class JumpGate
{
	private string fleetID;
	private int jumpPrice;
    private int percent;
    private int partsNum;

    public int GetPrice()
    {
        return jumpPrice;
    }

    public int GetPercent()
    {
        return percent;
    }
	
	public int GetPartsNum()
	{
		return partsNum;
	}

	public bool IsCompleted
    {
        get
        {
            return GetPercent() == 100;
        }
    }

	public void SetPrice(int i)
	{
		jumpPrice = i;
	}

    public void SetPercent(int i)
    {
        percent = i;
    }

	public void SetPartsNum(int i)
	{
		partsNum = i;
	}

	public JumpGate( string fleetID, int price, int percent = 100, int parts = 0 )
	{
		this.fleetID = fleetID;
		jumpPrice = price;
		this.percent = percent;
		this.partsNum = parts;
	}

	public JumpGate( string s )
	{
		LoadFromString( s );
	}

	public string GetSaveString()
	{
		string result = fleetID + "@" + jumpPrice;
        // A percent of 100 leaves out the tail, so "f@50" loads back as a completed gate with
        // price 50.
        if (percent < 100)
            result += "@" + percent + "@" + partsNum;
        return result;
	}

	private void LoadFromString(string s)
	{
		string[] split = s.Split('@');
		fleetID = split[0];
		jumpPrice = int.Parse( split[1] );
        // A two-field string means a completed gate, and partsNum keeps its default of 0.
        if (split.Length < 3)
        {
            percent = 100;
            return;
        }

        percent = int.Parse(split[2]);
		partsNum = int.Parse( split[3] ); 
	}

	public bool IsEqal( string fleetID )
	{
		return this.fleetID == fleetID;
	}

	public bool IsEqal( JumpGate g )
	{
		return this.fleetID == g.fleetID;
	}



}
