/*
 * Shows a popup when team fight capacity rises: each digit of the old value rolls up to the new
 * one, and a "+gain" number is shown beside it. Only one popup is kept, in the static LastPanel,
 * and a new popup destroys the previous one. Popups are skipped in PVP and while popBlockOn is in
 * effect; popBlockOff then shows the combined gain. The first click, on the panel or anywhere
 * through the static click handler, snaps every digit to its end value and destroys the panel a
 * second later; a second click destroys it at once.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class FightPower : MonoBehaviour {
    private static GameObject LastPanel = null;
    /// <summary>
    /// The number of digit slots. digitGO and the position arrays are indexed with the ones digit
    /// at 0.
    /// </summary>
    static readonly int MAXDIGIT = 7;
    static float delayTime = 3f;
    static bool isInPVP = false;
    /// <summary>
    /// Keeps ManualClick from acting while the panel is still setting up, and for the rest of the
    /// frame after a handled click.
    /// </summary>
    static bool blockClick = true;
    static bool delayOn = false;
    static int powerBeforeBlock;
    static bool blockOn = false;

    private int digitMoveCount = 0;
    private GameObject [] digitGO = new GameObject[MAXDIGIT];
    private Vector3[] digitTargetPosition = new Vector3[MAXDIGIT];
    private GameObject[] digitMoveList = new GameObject[MAXDIGIT];
    private Vector3[] digitMovePosition = new Vector3[MAXDIGIT];
    private GameObject addGO = null;

    /// <summary>
    /// 0 while the digits roll; 1 after the first click has snapped them.
    /// </summary>
    int status = 0;

    public static void popBlockOn()
    {
        powerBeforeBlock = GameData.roleProperty.TeamFightCapacity;
        blockOn = true;
    }

    /// <summary>
    /// blockOn is cleared before popping because PopFightPowerChange returns early while it is set.
    /// Only a positive net gain since popBlockOn is shown.
    /// </summary>
    public static void popBlockOff()
    {
        int t_power = GameData.roleProperty.TeamFightCapacity;
        int added = t_power - powerBeforeBlock;
        blockOn = false;
        if (added <= 0)
            return;
        PopFightPowerChange(added, powerBeforeBlock);
    }

    public static void SetInPVP( bool value )
    {
        isInPVP = value;
    }

    /// <summary>
    /// Applies to the next popup only; delayAppear clears delayOn after using it.
    /// </summary>
    public static void ToggleDelayOn( float time )
    {
        delayOn = true;
        delayTime = time;
    }

	public static void changeView()
	{
		if( LastPanel != null )
		{
			GameObject.Destroy( LastPanel );
			LastPanel = null;
		}
	}

	/// <summary>
	/// This is registered on dfControl.staticClickHandler, so it sees clicks on any control and
	/// forwards them to the current panel.
	/// </summary>
	public static void ManualClick( dfControl control = null, dfMouseEventArgs mouseEvent = null )
	{
		if( LastPanel != null && blockClick == false )
		{
			LastPanel.GetComponent<FightPower>().ClickShade( null, null );
		}
	}

    public static void PopFightPowerChange(int add, int original)
    {
        if (add <= 0 || isInPVP == true || blockOn == true)
            return;

        Object resource = ResourceManager.Instance.LoadResource("UIPanel/FightPower/FightPower");
		GameObject fightPowerPanel = Object.Instantiate( resource ) as GameObject;
		resource = null;
        // The popup is parented to the last active GUI manager in the list and placed at its
        // origin.
        dfGUIManager dfGuiMgr = dfGUIManager.ActiveManagers.LastOrDefault();
		fightPowerPanel.transform.parent = dfGuiMgr.transform;
		fightPowerPanel.transform.localPosition = new Vector3( 0, 0, 0);

		FightPower fpp = fightPowerPanel.AddComponent<FightPower>();
        fpp.init(fightPowerPanel, add, original);
    }

    /// <summary>
    /// LastPanel is cleared only if it still points to this panel, so a newer popup stays tracked.
    /// </summary>
    private void OnDestroy()
    {
        if (LastPanel == gameObject)
            LastPanel = null;
        blockClick = true;
    }

    private void init(GameObject fpp, int add, int original)
    {
		if( LastPanel != null ) GameObject.Destroy( LastPanel );
		LastPanel = fpp;
		// Removing the handler before adding it keeps ManualClick subscribed once, even after many
		// popups.
		dfControl.staticClickHandler -= new MouseEventHandler( ManualClick );
		dfControl.staticClickHandler += new MouseEventHandler( ManualClick );
        StartCoroutine(delayAppear(fpp, add, original));
    }

    /// <summary>
    /// Waits either 0.01 s or the one-shot delay; with the delay it also extends SelfDestroy's
    /// lifetime to 4 s plus the delay. LastPanel is checked again after the wait because the panel
    /// may have been destroyed meanwhile.
    /// </summary>
    IEnumerator delayAppear(GameObject fpp, int add, int original)
    {
        float delaytime = 0.01f;
        if (delayOn == true)
        {
            delayOn = false;
            delaytime = delayTime;
            LastPanel.GetComponent<SelfDestroy>().destroyTime = 4f + delayTime;
        }
        yield return new WaitForSeconds(delaytime);
        if (LastPanel != null)
        {
            LastPanel.GetComponent<dfControl>().Click += new MouseEventHandler(ClickShade);
            LastPanel.GetComponent<dfControl>().BringToFront();
            LastPanel.transform.Find("Panel").gameObject.SetActive(true);

            //calculate digit
            int position = 0;
            float digitCount = 1;
            if (original > 0)
            {
                // digitCount is one less than the number of digits in original, or 1 when original
                // is 0.
                digitCount = (float)System.Math.Floor(System.Math.Log10(original));
            }
            int target = add + original;
            // Walks original and target one digit at a time from the ones place; Digit7 holds the
            // ones, Digit6 the tens, and so on. Example, 95 + 8 = 103. Ones go from 5 to 3; since
            // 3 is not above 5, glyphs 0 to 4 drop by 2 to sit after 9 and the target becomes 13,
            // a roll of 8 steps (scale 1.6). Tens go from 9 to 0, which becomes 10, a roll of one
            // step.
            while (original > 0)
            {
                int digit = original % 10;
                int targetDigit = target % 10;
                position++;
                GameObject digitGameObject = LastPanel.transform.Find("Panel/Slide/Digit" + (MAXDIGIT + 1 - position).ToString()).gameObject;
                digitGameObject.SetActive(true);
                digitGameObject.transform.localPosition += new Vector3(0, 0.2f * digit, 0);
                digitGO[position - 1] = digitGameObject;
                if (targetDigit <= digit)
                {
                    for (int i = 0; i < digit; i++)
                    {
                        GameObject smallerDigitGameObject = digitGameObject.transform.Find("number_" + i.ToString()).gameObject;
                        smallerDigitGameObject.transform.localPosition += new Vector3(0, -2, 0);
                    }
                    // When the target digit equals the current one, the digit rolls a full ten
                    // steps. Its own glyph is also queued to drop by 2 after a delay that grows
                    // with position, and digitMovePosition keeps that end spot for ClickShade.
                    if (targetDigit == digit)
                    {
                        GameObject delayDigitGameObject = digitGameObject.transform.Find("number_" + digit.ToString()).gameObject;
                        digitMoveList[digitMoveCount] = delayDigitGameObject;
                        digitMovePosition[digitMoveCount] = delayDigitGameObject.transform.localPosition + new Vector3(0, -2, 0);
                        digitMoveCount++;
                        StartCoroutine(delayDigitMove(position, delayDigitGameObject));
                    }
                    targetDigit += 10;
                }

                digitGameObject.GetComponent<NcCurveAnimation>().m_CurveInfoList[0].m_fValueScale = 0.2f * (targetDigit - digit);
                digitTargetPosition[position - 1] = digitGameObject.transform.localPosition + new Vector3(0, 0.2f * (targetDigit - digit), 0);

                original /= 10;
                target /= 10;
            }

            // Carry digits left over in target, such as the leading 1 in 95 + 8, get a new slot
            // that rolls up from 0.
            if (target > 0)
            {
                position++;
                GameObject digitGameObject = LastPanel.transform.Find("Panel/Slide/Digit" + (MAXDIGIT + 1 - position).ToString()).gameObject;
                digitGameObject.SetActive(true);
                digitGO[position - 1] = digitGameObject;
                digitGameObject.GetComponent<NcCurveAnimation>().m_CurveInfoList[0].m_fValueScale = 0.2f * target;
            }

            Transform slide = LastPanel.transform.Find("Panel/Slide");
            // The digit row shifts left by 0.1 for each digit short of six, for example by 0.4 for
            // a two-digit value.
            slide.localPosition += new Vector3(-0.1f * (5 - digitCount), 0, 0);
            Debug.Log("digitCount " + digitCount);

            //calculate add
            Sprite[] sprites = ResourceManager.Instance.LoadAll("Fight/Num/Bkg_num");
            LastPanel.transform.Find("Panel/Slide/Add").gameObject.SetActive(true);
            addGO = LastPanel.transform.Find("Panel/Slide/Add").gameObject;
            position = 0;
            // The digits of add go right to left into number_4, number_3 and so on under Add,
            // using sprite digit + 1 from the Bkg_num sheet. Each one shifts by -0.09 per digit
            // short of five, for example by -0.36 for a single digit.
            digitCount = (float)System.Math.Floor(System.Math.Log10(add));

            while (add > 0)
            {
                int digit = add % 10;
                position++;
                GameObject plus = LastPanel.transform.Find("Panel/Slide/Add/number_" + (5 - position).ToString()).gameObject;
                plus.SetActive(true);
                plus.GetComponent<SpriteRenderer>().sprite = sprites[digit + 1];
                plus.transform.localPosition += new Vector3(-0.09f * (4 - digitCount), 0, 0);
                add /= 10;
            }
            // Only from here on may ManualClick forward clicks.
            blockClick = false;
        }
    }

    /// <summary>
    /// Skipped once a click has snapped the panel, since ClickShade has already set the final
    /// position.
    /// </summary>
    IEnumerator delayDigitMove(int position, GameObject go)
    {
        yield return new WaitForSeconds(0.2f + 0.2f * position);
        if (status == 0)
            go.transform.localPosition += new Vector3(0, -2, 0);
    }

    /// <summary>
    /// blockClick is raised here and cleared at the end of the frame, so ManualClick ignores
    /// further clicks until then.
    /// </summary>
    public void ClickShade(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        blockClick = true;
        StartCoroutine(delayClickable());
        if (status == 0)
        {
            status = 1;
            for (int i = 0; i < 6; i++)
            {
                if (digitGO[i] != null)
                {
                    digitGO[i].GetComponent<NcCurveAnimation>().enabled = false;
                    digitGO[i].transform.localPosition = digitTargetPosition[i];
                }
            }
            for (int i = 0; i < digitMoveCount; i++)
            {
                digitMoveList[i].transform.localPosition = digitMovePosition[i];
            }
            addGO.SetActive(false);
            StartCoroutine(delayDestroy());
        }
        else if (status == 1)
        {
            GameObject.Destroy(LastPanel);
            LastPanel = null;
        }
    }

    IEnumerator delayClickable()
    {
        yield return new WaitForEndOfFrame();
        blockClick = false;
    }

    /// <summary>
    /// Destroys whatever LastPanel points to after one second.
    /// </summary>
    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(1);
        GameObject.Destroy(LastPanel);
        LastPanel = null;
    }
}
