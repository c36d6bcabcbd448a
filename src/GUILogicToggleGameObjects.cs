/*
 * Shows one set of objects and hides the other according to a shared bool variable. Both lists are
 * set from the current value on enable, and again on each ValueChanged event until disabled.
 */
using UnityEngine;

public class GUILogicToggleGameObjects : MonoBehaviour
{
	public GameObject[]       m_gameobjects;
	public GameObject[]       m_invertedgameobjects;
	public GUIVariableBool		 m_value;
	
	public void OnEnable()
	{
		if (m_value)
		{
			m_value.ValueChanged += OnValueChanged;
		}
		if (m_gameobjects != null)
			for(int i = 0; i < m_gameobjects.Length; i ++)
				m_gameobjects[i].SetActive(m_value.Value);
		// This list always gets the opposite state, so with the value true the first list is
		// active and this one inactive.
		if (m_invertedgameobjects != null)
			for(int i = 0; i < m_invertedgameobjects.Length; i ++)
				m_invertedgameobjects[i].SetActive(!m_value.Value);
	}
	
	public void OnDisable()
	{
		if (m_value)
		{
			m_value.ValueChanged -= OnValueChanged;
		}
	}
	
	private void OnValueChanged(GUIVariableBase<bool> sender, bool value)
	{
		if (m_gameobjects != null)
			for(int i = 0; i < m_gameobjects.Length; i ++)
				m_gameobjects[i].SetActive(value);
		if (m_invertedgameobjects != null)
			for(int i = 0; i < m_invertedgameobjects.Length; i ++)
				m_invertedgameobjects[i].SetActive(!value);
	}
}
