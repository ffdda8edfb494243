/*
 * Shows three GameObjects in a timed sequence. Every object in mGame is first hidden, then object
 * i is shown after waitTime[i] seconds and hidden again endTime[i] seconds later, using Invoke by
 * method name. All three arrays need at least three entries.
 */
using UnityEngine;

public class MaterialColor : MonoBehaviour {
	public float[] waitTime;
	public float[] endTime;
	public GameObject[] mGame;
	void Start () {
		foreach(GameObject obj in mGame)
		{
			obj.SetActive(false);
		}
		Invoke("PlayGame1",waitTime[0]);
		Invoke("PlayGame2",waitTime[1]);
		Invoke("PlayGame3",waitTime[2]);
	}
	void OnEnable ()
	{
		foreach(GameObject obj in mGame)
		{
			obj.SetActive(false);
		}
		Invoke("PlayGame1",waitTime[0]);
		Invoke("PlayGame2",waitTime[1]);
		Invoke("PlayGame3",waitTime[2]);
	}
	void PlayGame1()
	{
		mGame[0].SetActive(true);
		// endTime counts from when the object appears, so waitTime 1 and endTime 2 hide it three
		// seconds after scheduling.
		Invoke("CloseGame1",endTime[0]);
	}
	void CloseGame1()
	{
		mGame[0].SetActive(false);
	}
	void PlayGame2()
	{
		mGame[1].SetActive(true);
		Invoke("CloseGame2",endTime[1]);
	}
	void CloseGame2()
	{
		mGame[1].SetActive(false);
	}
	void PlayGame3()
	{
		mGame[2].SetActive(true);
		Invoke("CloseGame3",endTime[2]);
	}
	void CloseGame3()
	{
		mGame[2].SetActive(false);
	}
	void Update () {
	}
}
