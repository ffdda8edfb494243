/*
 * MainRefresh raises MainFrameRefresh_1 and then MainFrameRefresh_2, skipping either one when it
 * has no subscribers.
 */
using UnityEngine;

delegate void RefreshEventHandler();

class GameDataEvent
{
	public static event RefreshEventHandler MainFrameRefresh_1;
	public static event RefreshEventHandler MainFrameRefresh_2;
	public static void MainRefresh()
	{
		if (MainFrameRefresh_1 != null)
			MainFrameRefresh_1();
		if (MainFrameRefresh_2 != null)
			MainFrameRefresh_2();
	}
}
