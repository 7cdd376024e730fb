using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GameTests
{
	// A fresh engine for each test: empty scene, own PlayerPrefs folder, and the game's static fields as they are at
	// the start of a run (each test starts the game as a new process would).
	public static class TestWorld
	{
		class Saved { public FieldInfo field; public object value; }
		static List<Saved> saved;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		public static void Fresh()
		{
			// A new folder per test, so saves and prefs from earlier tests are never seen.
			string dir = Path.Combine(Path.GetTempPath(), "spacecommander-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			EngineHost.SetPersistentDataPath(dir);
			EngineHost.Reset();
			// The first call records the statics as a new process has them. Later calls put those
			// values back, so the first Fresh must come before any test changes game state.
			if (saved == null)
				SaveGameStatics();
			else
				RestoreGameStatics();
		}

		static void SaveGameStatics()
		{
			saved = new List<Saved>();
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type t in typeof(StartApplication).Assembly.GetTypes()) {
				// These are skipped: open generic types, whose statics cannot be read, enums,
				// interfaces and compiler-generated types.
				if (t.ContainsGenericParameters || t.IsEnum || t.IsInterface || t.GetCustomAttribute<CompilerGeneratedAttribute>() != null)
					continue;
				// The static constructor runs first, so the recorded values are the initial ones.
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(statics))
					if (!f.IsLiteral && f.GetCustomAttribute<CompilerGeneratedAttribute>() == null)
						saved.Add(new Saved { field = f, value = Copy(f.GetValue(null)) });
			}
		}

		static void RestoreGameStatics()
		{
			foreach (Saved s in saved) {
				// The saved value is copied again, so this test cannot change what the next
				// restore puts back.
				object value = Copy(s.value);
				if (!s.field.IsInitOnly) {
					s.field.SetValue(null, value);
					continue;
				}
				// Readonly statics are refilled in place. Only arrays, dictionaries and lists are
				// handled; other readonly objects keep this test's state.
				object current = s.field.GetValue(null);	// readonly: refill the same object
				if (current is Array array && value is Array fresh)
					Array.Copy(fresh, array, array.Length);
				else if (current is IDictionary dict && value is IDictionary freshDict) {
					dict.Clear();
					foreach (DictionaryEntry e in freshDict) dict[e.Key] = e.Value;
				}
				else if (current is IList list && value is IList freshList) {
					list.Clear();
					foreach (object o in freshList) list.Add(o);
				}
			}
		}

		// Collections and plain objects are copied one level deep, so the test's changes do not reach the saved values.
		static object Copy(object value)
		{
			// Strings, value types, engine objects, delegates and types are kept as they are.
			if (value == null || value is string || value.GetType().IsValueType || value is UnityEngine.Object || value is Delegate || value is Type)
				return value;
			if (value is Array array)
				return array.Clone();
			// MemberwiseClone shares a collection's inner storage. If a collection cannot have
			// that storage replaced, the original is returned instead of the copy.
			return memberwiseClone.Invoke(value, null) is object copy && CopyCollectionStorage(value, copy) ? copy : value;
		}

		static bool CopyCollectionStorage(object original, object copy)
		{
			Type t = original.GetType();
			if (original is ICollection && t.IsGenericType) {
				// Two type arguments mean a dictionary-like collection, built from
				// KeyValuePair<K,V>. One means it is built from T.
				ConstructorInfo ctor = t.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(t.GetGenericArguments().Length == 2
					? typeof(KeyValuePair<,>).MakeGenericType(t.GetGenericArguments()) : t.GetGenericArguments()[0]) });
				if (ctor == null) return false;
				object fresh = ctor.Invoke(new[] { original });
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, f.GetValue(fresh));
			}
			return true;
		}
	}
}
