/*
 * Menu callback that reads a bool GUI variable when called and runs either the true list or the
 * false list in order, passing itself as sender and a null name.
 */
using UnityEngine;


public class GUICallbackIfCondition : GUICallbackBase, IDescriptable
{
    public GUIVariableBool var;
    public GUICallbackBase[] m_callbacksTrue;
	public GUICallbackBase[] m_callbacksFalse;

	public string Description
	{
	get { return "if " + var.name; }
	}

	public override void OnCallback(Component sender, string name)
	{
		if (var.Value)
		{
			for (int i = 0; i < m_callbacksTrue.Length; i++)
			{
				m_callbacksTrue[i].OnCallback(this, null);
			}
		}
		else
		{
			for (int i = 0; i < m_callbacksFalse.Length; i++)
			{
				m_callbacksFalse[i].OnCallback(this, null);
			}
		}
	}
}
