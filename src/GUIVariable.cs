/*
 * A named ScriptableObject holding a value of type T, filled lazily on first read: from
 * PlayerPrefs when persistent and a key exists, otherwise from the default. A write fires
 * ValueChanged before storing, so listeners that read Value still see the old value; the new value
 * is then saved when persistent. The PlayerPrefs key joins T's type name and the asset name, so
 * variables of different types may share a name.
 */
using System;
using UnityEngine;

public class GUIVariableBase<T> : ScriptableObject, GUIIDescriptable
{
	private class guiVariableData_t
	{
		public T m_value;
	}

	public T m_defaultValue;
	public bool m_persistent;
	public Event<GUIVariableBase<T>, T> ValueChanged;
	
	private guiVariableData_t m_data;

	public string Description
	{
		get
		{
			return string.Format("Variable \"{0}\"", name);
		}
	}

	public T Value {
		get {
			if (m_data == null) {
				m_data = new guiVariableData_t();
				m_data.m_value = (m_persistent && PlayerPrefs.HasKey(FullName)) ? StoredValue : m_defaultValue;
			}
			return m_data.m_value;
		}
		set {
			if (ValueChanged) {
				ValueChanged.Call(this, value);
			}
			if (m_data == null) {
				m_data = new guiVariableData_t();
				m_data.m_value = value;
			} else {
				m_data.m_value = value;
			}
			if (m_persistent) {
				// Stored as text through Convert.ToString (null as empty text) and parsed back by
				// Convert.ChangeType, so T must round-trip through its string form.
				PlayerPrefs.SetString(FullName, Convert.ToString(value));
			}
		}
	}

	public string FullName
	{
		get
		{
			return string.Format("{0}.{1}", typeof(T).ToString(), name);
		}
	}

	public T StoredValue
	{
		get
		{
			if (m_persistent && PlayerPrefs.HasKey(FullName))
			{
				string str = PlayerPrefs.GetString(FullName);
				return (T) Convert.ChangeType(str, typeof(T));
			}

			return default(T);
		}
	}
}

public class GUIVariableBool : GUIVariableBase<bool>
{	
}

public class GUIVariableString : GUIVariableBase<string>
{
	public int Integer { 
		get {
			// Returns -1 for an empty list, and also, through Array.IndexOf, when the current text
			// is not one of the entries.
			if (m_enum.Length <= 0) return -1;
			return Array.IndexOf(m_enum, Value);
		}
	}
	
	public string[] m_enum;
}
