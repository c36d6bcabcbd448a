/*
 * Menu callback that passes each call, with its sender and name, to every callback in m_callbacks
 * in array order, and joins their descriptions.
 */
using UnityEngine;
using System.Text;


public class GUICallbackGroup : GUICallbackBase, IDescriptable
{
    public GUICallbackBase[] m_callbacks;

    public string Description
    {
        get
        {
            if (m_callbacks == null)
                return string.Empty;

            var buf = new StringBuilder();
            foreach (GUICallbackBase callback in m_callbacks)
            {
                var descriptable = callback as IDescriptable;
                if (descriptable == null)
                {
                    continue;
                }

                // Entries that are not IDescriptable are skipped; the first description kept stays
                // as is and later ones follow a comma in lower case, e.g. "Pause Level" then
                // "Start Game!" gives "Pause Level, start game!".
                buf.Append(buf.Length == 0 ? descriptable.Description : ", " + descriptable.Description.ToLower());
            }

            return buf.ToString();
        }
    }

	public override void OnCallback(Component sender, string e)
    {
        foreach (GUICallbackBase callback in m_callbacks)
            callback.OnCallback(sender, e);
    }
}
