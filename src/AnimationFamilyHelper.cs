/*
 * Runs in edit mode as well as play; on each GUI pass it names every tester family after its clip
 * and marks families with several next clips as random.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimationFamilyHelper : MonoBehaviour
{

	private int i;
	public AnimationTester tester;

	public void OnGUI()
	{
		for(i = 0; i < tester.families.Count; i++)
		{
			tester.families[i].name = tester.families[i].thisAnim != null ? tester.families[i].thisAnim.name : null;
			if (tester.families[i].nextAnim.Length > 1)
			{
				tester.families[i].random = true;
			}
		}
	}
}
