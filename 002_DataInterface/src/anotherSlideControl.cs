/*
 * Slides the panels tagged mainUITAG when the number of visible ones changes. Each frame it counts
 * the visible dfPanels, and on a change it refills visiblePanels and starts dfTweenVector3 tweens
 * for the 0→1, 1→2 and 2→1 cases. A single visible panel slides from x 150 to 400. When a second
 * appears, the first in panel order goes from 400 to 650 and the second from 400 to 150. When one
 * remains, it slides from its current position to 400. The panel list is fetched once in Start, so
 * panels tagged later are not tracked.
 */
using UnityEngine;

public class anotherSlideControl : MonoBehaviour {

	
	GameObject[] panels;
	GameObject[] visiblePanels ;
	int countVisiblePanel;
	public static bool changed;

	// Use this for initialization
	void Start () {
	
		panels = GameObject.FindGameObjectsWithTag("mainUITAG");
		// Equals panels.Length, so visiblePanels has room for every tagged panel.
		int panelNum = getPanelNumber (panels);
		print ("NUmber is: " + panelNum);

		countVisiblePanel = 0;
		visiblePanels = new GameObject [panelNum];

	}
	
	// Update is called once per frame
	void Update () {
	
				// countVisiblePanel starts at 0, so panels already visible on the first frame
				// count as a change from 0.
				int temp = countVisiblePanel;
				countVisiblePanel = getPanelNumberWhichAreVisible (panels);
				if (countVisiblePanel != temp) {
			
						Debug.Log ("Panel num changed");
						Debug.Log (countVisiblePanel);
						Debug.Log (temp);

						// Refills visiblePanels from index 0; slots past the new count keep
						// entries from earlier frames, and only the first countVisiblePanel
						// entries are read.
						getVisiblePanels (panels);
						if (temp == 0 && countVisiblePanel == 1) { 
			
								print ("o to 1");
								int visiblePanelNum = getPanelNumber (visiblePanels);
								print ("Visible NUmber is: " + visiblePanelNum);
								print ("oyoyoy");
			
								GameObject myOneVisiblePanel = visiblePanels [0];
								dfTweenVector3 t1 = myOneVisiblePanel.GetComponent<dfTweenVector3> ();
								t1.StartValue = new Vector3 (150, -19, 0);
								t1.EndValue = new Vector3 (400, -19, 0);
			
								t1.Play ();
			
						}

						if (temp == 1 && countVisiblePanel == 2) {
				
								print ("1 to 2");
				
								GameObject myFirstVisiblePanel = visiblePanels [0];
								GameObject mySecondVisiblePanel = visiblePanels [1];
								dfTweenVector3 t1 = myFirstVisiblePanel.GetComponent<dfTweenVector3> ();
								dfTweenVector3 t2 = mySecondVisiblePanel.GetComponent<dfTweenVector3> ();
				
								t1.StartValue = new Vector3 (400, -19, 0);
								t1.EndValue = new Vector3 (650, -19, 0);
				
								t2.StartValue = new Vector3 (400, -19, 0);
								t2.EndValue = new Vector3 (150, -19, 0);
				
								t1.Play ();
								t2.Play ();
				
						}

						// The tween starts from the panel's current Position instead of a fixed
						// point.
						if (temp == 2 && countVisiblePanel == 1) {
				
								print ("2 to 1");
				
								GameObject myOneVisiblePanel = visiblePanels [0];
								dfTweenVector3 t1 = myOneVisiblePanel.GetComponent<dfTweenVector3> ();
				
								dfPanel myOneVisiblePanel1 = myOneVisiblePanel.GetComponent<dfPanel> ();

				
								t1.StartValue = myOneVisiblePanel1.Position;
								t1.EndValue = new Vector3 (400, -19, 0);
				
								t1.Play ();
				
						}
			
						// Going from 1 to 0 only logs, and other changes such as 0 to 2 start no
						// tween.
						if (temp == 1 && countVisiblePanel == 0) {
				
								print ("1 to 0");
				
						}

				}

		}

		int getPanelNumberWhichAreVisible (GameObject[] panels)
		{
				int result = 0;
		
				foreach (GameObject panel in panels) {
			
						// Every tagged object needs a dfPanel, because IsVisible is read from it
						// without a null check.
						dfPanel p1 = panel.GetComponent<dfPanel> ();
			
						if (p1.IsVisible) {
								result++;
						}
			
				}
		
				return result;
	
		}

		void getVisiblePanels (GameObject[] panels)
		{

				int i = 0;

				foreach (GameObject panel in panels) {

						dfPanel p1 = panel.GetComponent<dfPanel> ();
			
						if (p1.IsVisible) {
								string p1Name = panel.transform.name;
								print ("name is :" + p1Name);
								// Looks the panel up again by name with GameObject.Find, which
								// searches active objects only, so panels sharing a name can
								// resolve to the same object.
								visiblePanels [i] = GameObject.Find (p1Name);
								print ("a visible set in visiblePanels");
						
								i ++;
						}
			
				}
		}

		/// <summary>
		/// Counts by iterating, so the result equals panels.Length.
		/// </summary>
		int getPanelNumber (GameObject[] panels)
		{

				int result = 0;
		
				foreach (GameObject panel in panels) {
			
						result ++;
			
				}
				return result;
		}
}
