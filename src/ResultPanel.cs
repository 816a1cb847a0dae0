/*
 * Switches the assigned button object back on whenever this panel is disabled.
 */
using UnityEngine;

public class ResultPanel : MonoBehaviour {

	public GameObject buttonMapWeiterGO;

	void OnDisable()
	{
		buttonMapWeiterGO.SetActive(true);

	}
}
