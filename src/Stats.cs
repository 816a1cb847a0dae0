/*
 * Fills a text with five level lines, each showing stars won over GameManager.totalStars, and then
 * a total; with totalStars 3, the total reads sum / 15.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stats : MonoBehaviour {

	public Text dynStats;

	// Use this for initialization
	void Start () {
		}

	void OnEnable()
	{
		int sum = 0;
		int totSum = 0;
		dynStats.text = "\n";

		for(int i=1; i < 6; i++)
		{
			sum += GameManager.lvlStats[i];
			dynStats.text += GameManager.lvlStats[i] + " / " + GameManager.totalStars + "\n";
			totSum += GameManager.totalStars;
		}
		dynStats.text += sum + " / " + totSum;
	}
}
