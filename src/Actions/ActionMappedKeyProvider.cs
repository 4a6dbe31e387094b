/*
 * Process-wide table from mapped action IDs to keys, read by Action.ShortCut when MappedAction is
 * set. GetKey returns Keys.None for an unknown ID; SetKey and LoadShortCuts overwrite matching
 * entries and keep the rest, and Clear empties the table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Actions
{
	public static class ActionMappedKeyProvider
	{
		private static Dictionary<String, Keys> _keys = null;

		static ActionMappedKeyProvider()
		{
			ActionMappedKeyProvider._keys = new Dictionary<String, Keys>();
		}

		public static Keys GetKey( String id )
		{
			Keys k;
			if ( !ActionMappedKeyProvider._keys.TryGetValue( id, out k ) )
				k = Keys.None;
			return k;
		}

		public static void SetKey( String id, Keys k )
		{
			ActionMappedKeyProvider._keys[id] = k;
		}

		public static void LoadShortCuts(Dictionary<string, Keys> d)
		{
			foreach ( KeyValuePair<string, Keys> p in d )
			{
				ActionMappedKeyProvider._keys[p.Key] = p.Value;
			}
		}

		public static void Clear()
		{
			ActionMappedKeyProvider._keys.Clear();
		}
	}
}
