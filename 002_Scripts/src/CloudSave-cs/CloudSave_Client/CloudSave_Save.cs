/*
 * Holds one save's data string plus an ordered list of string key/value properties; Clone builds a
 * copy whose property list is separate from the source's.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudSave_Save {
	public string save;
	public List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();

	public CloudSave_Save() {
		properties = new List<KeyValuePair<string, string>>();
	}

	public CloudSave_Save(string _save) {
		save = _save;
		properties = new List<KeyValuePair<string, string>>();
	}

	public CloudSave_Save(string _save, List<KeyValuePair<string, string>> _properties) {
		save = _save;
		// A null list leaves properties as the empty list from the field initializer.
		if (_properties != null) {
			properties = new List<KeyValuePair<string, string>>(_properties.Count);
			for (int i = 0; i < _properties.Count; i++)
			{
				properties.Add(new KeyValuePair<string, string>(_properties[i].Key, _properties[i].Value));
			}
		}
	}

	public CloudSave_Save Clone() {
		return new CloudSave_Save(save, properties);
	}
}
