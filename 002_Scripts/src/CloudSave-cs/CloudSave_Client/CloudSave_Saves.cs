/*
 * Keeps named saves in insertion order and looks them up by name without regard to case. AddSave
 * replaces an entry with a matching name or appends a new one. The getters read by index or by
 * name; a bad index logs an error and returns an empty value. Copy and the copy constructor clone
 * every save, so the new collection's property lists are separate from the source's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudSave_Saves  {
	/// <summary>
	/// A list rather than a dictionary keeps the order the index getters depend on; names stay
	/// unique only because AddSave checks for them without regard to case.
	/// </summary>
	protected List<KeyValuePair<string, CloudSave_Save>> saves = new List<KeyValuePair<string, CloudSave_Save>>();

	public CloudSave_Saves() {}

	public CloudSave_Saves(CloudSave_Saves fromSaves) {
		Copy(fromSaves);
	}

	public void Copy(CloudSave_Saves fromSaves) {
		saves.Clear();
		for (int i = 0; i < fromSaves.saves.Count; i++)
		{
			KeyValuePair<string, CloudSave_Save> c = new KeyValuePair<string, CloudSave_Save>(fromSaves.saves[i].Key, fromSaves.saves[i].Value.Clone());
			saves.Add(c);
		}
	}

	public void AddSave(string name, string save) {
		for (int i = 0; i < saves.Count; i++)
		{
			// Because matching ignores case, adding 'Slot1' and then 'SLOT1' replaces the first
			// entry in place. The entry keeps its index, its key becomes 'SLOT1', and its old
			// properties are dropped.
			if (saves[i].Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				saves[i] = new KeyValuePair<string, CloudSave_Save>(name, new CloudSave_Save(save));
				return;
			}
		}
		
		KeyValuePair<string, CloudSave_Save> s = new KeyValuePair<string, CloudSave_Save>(name, new CloudSave_Save(save));
		saves.Add(s);
	}

	public void AddSave(string name, string save, List<KeyValuePair<string, string>> properties) {
		for (int i = 0; i < saves.Count; i++)
		{
			if (saves[i].Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				saves[i] = new KeyValuePair<string, CloudSave_Save>(name, new CloudSave_Save(save, properties));
				return;
			}
		}
		
		KeyValuePair<string, CloudSave_Save> s = new KeyValuePair<string, CloudSave_Save>(name, new CloudSave_Save(save, properties));
		saves.Add(s);
	}

	public void Clear() {
		saves.Clear();
	}

	public int GetSavesCount() { return saves.Count; }

	public string GetSaveName(int idx) {
		if (idx >= 0 && idx < saves.Count) {
			return saves[idx].Key;
		}
		else {
			Debug.LogError("CloudSave_Saves.GetSaveName - index " + idx + " outside size " + saves.Count);
			return "";
		}
	}

	public string GetSave(int idx) {
		if (idx >= 0 && idx < saves.Count) {
			return saves[idx].Value.save;
		}
		else {
			Debug.LogError("CloudSave_Saves.GetSaveData - index " + idx + " outside size " + saves.Count);
			return "";
		}
	}

	public List<KeyValuePair<string, string>> GetSaveProperties(int idx) {
		if (idx >= 0 && idx < saves.Count) {
			// Returns the stored list itself, so a caller's edits change the save held here.
			return saves[idx].Value.properties;
		}
		else {
			Debug.LogError("CloudSave_Saves.GetSavePropertis - index " + idx + " outside size " + saves.Count);
			return new List<KeyValuePair<string, string>>();
		}
	}

	public bool HaveSave(string name) {
		for (int i = 0; i < saves.Count; i++)
		{
			if (saves[i].Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	public string GetSave(string name) {
		for (int i = 0; i < saves.Count; i++)
		{
			if (saves[i].Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				return saves[i].Value.save;
			}
		}
		// An unknown name gives an empty string, the same as a save stored with empty data; use
		// HaveSave to tell them apart.
		return "";
	}

	public List<KeyValuePair<string, string>> GetSaveProperties(string name) {
		for (int i = 0; i < saves.Count; i++)
		{
			if (saves[i].Key.Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				return saves[i].Value.properties;
			}
		}
		return new List<KeyValuePair<string, string>>();
	}
}
