/*
 * Keeps a component's enabled flag in step with a shared bool variable, inverted when asked. It
 * syncs once on enable, then follows each ValueChanged event until disabled.
 */
using UnityEngine;

public class GUILogicEnableComponent : MonoBehaviour
{
	public Behaviour          m_component;
	public GUIVariableBool    m_value;
	public bool               inverted;
	
	public void OnEnable()
	{
		if (m_value)
		{
			m_value.ValueChanged += OnValueChanged;
		}
		
		if (m_component)
		{
			if (inverted)
			{
				m_component.enabled = !m_value.Value;
			}
			else
			{
				m_component.enabled = m_value.Value;
			}
		}
	}
	
	/// <summary>
	/// Unsubscribing here pairs with OnEnable, so a disabled object stops reacting to changes.
	/// </summary>
	public void OnDisable()
	{
		if (m_value)
		{
			m_value.ValueChanged -= OnValueChanged;
		}
	}
	
	private void OnValueChanged(GUIVariableBase<bool> sender, bool value)
	{
		if (m_component)
		{
			if (inverted)
			{
				m_component.enabled = !value;
			}
			else
			{
				m_component.enabled = value;
			}
		}
	}
}
