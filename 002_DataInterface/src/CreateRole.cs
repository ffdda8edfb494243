/*
 * Runs the character-creation screen. Create instantiates the view, attaches this component to the
 * root panel and calls Init, which spawns a male and a female hero model, loads the name lists,
 * picks a random starting sex and wires the buttons and the server reply handler. The field sex is
 * shared by every step (0 none, 1 male, 2 female). The sex buttons and the switch pad go through
 * changeSex, which records start and end poses and runs roleModelAnimation to move both models
 * over 25 ticks. EnterGame submits the sex and name; on success ChangeNameResult stores the name,
 * fades the shade and after two seconds hands control to FirstScene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


public class CreateRole :  MonoBehaviour {

	private dfControl createUI;
	private dfTextbox textBox;
	private dfButton maleBtn;
	private dfButton femaleBtn;
	private dfControl selected;
	private dfControl switchPad;
	private dfControl random;
	private dfControl enter;
	
	private HeroModel maleModel;
	private HeroModel femaleModel;
	
	private JArray firstName;
	private JArray secondNameMale;
	private JArray secondNameFemale;
	
	/// <summary>
	/// Local positions under the SelectRole object. The origin positions are start poses, read only
	/// when sex is 0, and chosenPos holds whichever model is selected.
	/// </summary>
	readonly Vector3 maleOriginPos = new Vector3(-1.0f,0.0f,1.0f);
	readonly Vector3 femaleOriginPos = new Vector3(1.0f,0.0f,1.0f);
	readonly Vector3 maleFadePos = new Vector3(0.36f,-2.8f,5.13f);
	readonly Vector3 femaleFadePos = new Vector3(0.36f,-2.8f,5.13f);
	readonly Vector3 chosenPos = new Vector3(1.9f,-2.7f,6.95f);
	
	/// <summary>
	/// Start and end poses filled by changeSex and read on every tick of roleModelAnimation.
	/// </summary>
	Vector3 maleStartPos;
	Vector3 maleEndPos;
	Vector3 maleStartScale;
	Vector3 maleEndScale;
	Vector3 femaleStartPos;
	Vector3 femaleEndPos;
	Vector3 femaleStartScale;
	Vector3 femaleEndScale;
	
	readonly Vector3 originScale = new Vector3(0.4f,0.4f,0.4f);
	readonly Vector3 chosenScale = new Vector3(1.0f,1.0f,1.0f);
	readonly Vector3 fadeScale = new Vector3(1.0f,1.0f,1.0f);
	
	/// <summary>
	/// Relative positions the Selected marker moves to when male or female is chosen.
	/// </summary>
	readonly Vector3 maleSelected = new Vector3(196.0f,40.0f,0.0f);
	readonly Vector3 femaleSelected = new Vector3(947.0f,40.0f,0.0f);
	
	/// <summary>
	/// Euler angles. During a switch the model coming forward faces forwardRotation and the other
	/// backwardRotation, 180 degrees apart in y, and both return to standRotation when the move
	/// ends.
	/// </summary>
	readonly Vector3 standRotation = new Vector3(355.0f,0.0f,0.0f);
	readonly Vector3 forwardRotation = new Vector3(355.0f,10.0f,0.0f);
	readonly Vector3 backwardRotation = new Vector3(355.0f,190.0f,0.0f);
	
	int sex = 0;
	/// <summary>
	/// Per-sex name caches, so switching sex brings back the last name rolled for that sex.
	/// </summary>
	string maleName = string.Empty;
	string femaleName = string.Empty;
	/// <summary>
	/// Tick counter of the running animation; while it is nonzero, changeSex ignores new requests.
	/// </summary>
	int animationTime;
	
	GameObject mainLight;
	
	AudioClip ac_f;
	AudioClip ac_m;
	
	AudioSource as_f;
	AudioSource as_m;
	
	/// <summary>
	/// Joins a random entry of the shared first-name list with a random entry of the male list (s
	/// == 1) or the female list (any other s), then caches the result per sex. Random.Range with
	/// int bounds excludes the maximum, so indices run from 0 to Count - 1.
	/// </summary>
	private string randomName(int s) {
		string name = string.Empty;
		name += firstName[UnityEngine.Random.Range(0,firstName.Count)];
		if (s == 1) {
			name += secondNameMale[UnityEngine.Random.Range(0,secondNameMale.Count)];
			maleName = name;
		} else {
			name += secondNameFemale[UnityEngine.Random.Range(0,secondNameFemale.Count)];
			femaleName = name;
		}
		return name;
	}
	
	private void Init()
	{
		textBox = createUI.Find("CREATEROLE_TextBox") as dfTextbox;
		// Seeds Unity's generator from the time modulo 10,000,000, a value that fits in int, so
		// the starting sex and names vary between runs.
		UnityEngine.Random.seed = (int)(TimeUtil.GetTime() % 10000000L);
		// The integer Range excludes 3, so sex starts as 1 or 2.
		sex = UnityEngine.Random.Range(1,3);
		GameObject p = GameObject.FindWithTag("SelectRole");
		femaleModel = HeroModel.CreateByTypeID(110012001);
		femaleModel.transform.parent = p.transform;
		femaleModel.SetLocalRotation(standRotation);
		maleModel = HeroModel.CreateByTypeID(110012000);
		maleModel.transform.parent = p.transform;
		maleModel.SetLocalRotation(standRotation);
		maleBtn = createUI.Find("CREATEROLE_Male") as dfButton;
		femaleBtn = createUI.Find("CREATEROLE_Female") as dfButton;
		selected = createUI.Find("Selected");
		firstName = JSONConfigManager.GetArrayConfigData("first_name_list");
		secondNameMale = JSONConfigManager.GetArrayConfigData("male_second_name_list");
		secondNameFemale = JSONConfigManager.GetArrayConfigData("female_second_name_list");
		ac_f = ResourceManager.Instance.LoadResource("Audio/FightAudioClip/female") as AudioClip;
		ac_m = ResourceManager.Instance.LoadResource("Audio/FightAudioClip/male") as AudioClip;
		// Reuses an AudioSource on the model or adds one, so each model plays its own voice clip.
		as_m = maleModel.gameObject.GetComponent<AudioSource>();
		if (as_m == null) {
			as_m = maleModel.gameObject.AddComponent<AudioSource>();
		}
		as_f = femaleModel.gameObject.GetComponent<AudioSource>();
		if (as_f == null) {
			as_f = femaleModel.gameObject.AddComponent<AudioSource>();
		}
		as_m.clip = ac_m;
		as_f.clip = ac_f;
		// Both names are rolled up front, so the text box can show either one at once and a switch
		// does not reroll.
		randomName(1);
		randomName(2);
		// Places the chosen model at chosenPos and the other at its fade pose without animating,
		// which matches the start poses changeSex assumes for sex 1 or 2.
		if (sex == 1) {
			maleModel.SetLocalScale(chosenScale);
			maleModel.SetLocalPosition(chosenPos);
			femaleModel.SetLocalScale(fadeScale);
			femaleModel.SetLocalPosition(femaleFadePos);
			selected.SetRelativePosition(maleSelected);
			textBox.Text = maleName;
		} else {
			maleModel.SetLocalScale(fadeScale);
			maleModel.SetLocalPosition(maleFadePos);
			femaleModel.SetLocalScale(chosenScale);
			femaleModel.SetLocalPosition(chosenPos);
			selected.SetRelativePosition(femaleSelected);
			textBox.Text = femaleName;
		}
		maleBtn.Click += ChooseSex;
		// Tags carry the sex value that ChooseSex reads back.
		maleBtn.Tag = 1;
		femaleBtn.Click += ChooseSex;
		femaleBtn.Tag = 2;
		switchPad = createUI.Find("CREATEROLE_SwitchPad");
		switchPad.Click += SwitchSex;
		random = createUI.Find("CREATEROLE_Random");
		random.Click += RandomName;
		enter = createUI.Find("CREATEROLE_Enter");
		enter.Click += EnterGame;
		// Replies to the name submission arrive as request type 122 and go to ChangeNameResult;
		// OnDestroy removes this registration.
		MsgHandler.RegistRequestFun ((eMsgRequestType)122, ChangeNameResult);
	}
	
	void OnDestroy () {
		maleBtn.Click -= ChooseSex;
		femaleBtn.Click -= ChooseSex;
		switchPad.Click -= SwitchSex;
		random.Click -= RandomName;
		enter.Click -= EnterGame;
		MsgHandler.UnRegistRequestFun((eMsgRequestType)122,ChangeNameResult);
	}
	
	public void SwitchSex(dfControl control, dfMouseEventArgs mouseEvent) {
		// Toggles between 1 and 2; from sex 0 it selects male.
		if(sex==1)changeSex(2);
		else changeSex(1);
	}
	
	public void ChooseSex(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Tag holds 1 or 2 as set in Init, and reselecting the current sex does nothing.
		int tag = (int)control.Tag;
		if (sex == tag)
			return;
		changeSex(tag);
	}
	
	private void changeSex(int tag)
	{
		// Skipped while a switch is animating, so start poses are never taken in mid-move.
		if (animationTime != 0)
			return;
		if (sex == 0)
		{
			maleStartPos = maleOriginPos;
			maleStartScale = originScale;
			femaleStartPos = femaleOriginPos;
			femaleStartScale = originScale;
		}
		else if (sex == 1)
		{
			maleStartPos = chosenPos;
			maleStartScale = chosenScale;
			femaleStartPos = femaleFadePos;
			femaleStartScale = fadeScale;
		}
		else if (sex == 2)
		{
			maleStartPos = maleFadePos;
			maleStartScale = fadeScale;
			femaleStartPos = chosenPos;
			femaleStartScale = chosenScale;
		}
		// End poses, marker, facing and text box follow the requested sex: tag 1 is male and any
		// other value is female.
		if (tag == 1)
		{
			maleEndPos = chosenPos;
			maleEndScale = chosenScale;
			femaleEndPos = femaleFadePos;
			femaleEndScale = fadeScale;
			selected.SetRelativePosition(maleSelected);
			maleModel.SetLocalRotation(forwardRotation);
			femaleModel.SetLocalRotation(backwardRotation);
			textBox.Text = maleName;
		}
		else
		{
			maleEndPos = maleFadePos;
			maleEndScale = fadeScale;
			femaleEndPos = chosenPos;
			femaleEndScale = chosenScale;
			selected.SetRelativePosition(femaleSelected);
			maleModel.SetLocalRotation(backwardRotation);
			femaleModel.SetLocalRotation(forwardRotation);
			textBox.Text = femaleName;
		}
		animationTime = 0;
		maleModel.CurrentAnimator.SetBool(HashIDs.Instance.runBool, true);
		femaleModel.CurrentAnimator.SetBool(HashIDs.Instance.runBool, true);
		// sex is assigned after the coroutine starts; this is fine because the coroutine first
		// reads it after its initial wait.
		StartCoroutine("roleModelAnimation");
		sex = tag;
	}

	/// <summary>
	/// Each 0.0125 s wait advances animationTime. With t = animationTime / 25, each model moves
	/// linearly from its start pose to its end pose, while a sine arc (sin of t times about pi,
	/// peaking near t = 0.5) pushes the two models in opposite directions so they pass each other.
	/// For sex 1 at tick 12: t = 0.48, sine ≈ 0.998, so male x = (1.9 - 0.36) * 0.48 + 0.36 + 0.45
	/// * 0.998 ≈ 1.55.
	/// </summary>
	IEnumerator roleModelAnimation() {
		while (true) {
			yield return new WaitForSeconds(0.0125f);
			animationTime++;
			float animationOffset;
			// The arc's sign flips with the destination, so the swing mirrors depending on which
			// model comes forward.
			if (sex == 1)
				animationOffset = 1.0f;
			else
				animationOffset = -1.0f;
			float scale = (femaleEndScale.x - femaleStartScale.x) * animationTime / 25f + femaleStartScale.x;
			float xPos = ((femaleEndPos.x - femaleStartPos.x) * animationTime / 25f + femaleStartPos.x) - (animationOffset * 0.45f * (float)Math.Sin(((float)animationTime / 25f) * 3.14285f));
			float yPos = (femaleEndPos.y - femaleStartPos.y) * animationTime / 25f + femaleStartPos.y;
			float zPos = ((femaleEndPos.z - femaleStartPos.z) * animationTime / 25f + femaleStartPos.z) + (animationOffset * 0.3f * (float)Math.Sin(((float)animationTime / 25f) * 3.14285f));
			femaleModel.SetLocalScale(new Vector3(scale,scale,scale));
			femaleModel.SetLocalPosition(new Vector3(xPos,yPos,zPos));
			
			scale = (maleEndScale.x - maleStartScale.x) * animationTime / 25f + maleStartScale.x;
			xPos = ((maleEndPos.x - maleStartPos.x) * animationTime / 25f + maleStartPos.x) + (animationOffset * 0.45f * (float)Math.Sin(((float)animationTime / 25f) * 3.14285f));
			yPos = (maleEndPos.y - maleStartPos.y) * animationTime / 25f + maleStartPos.y;
			zPos = ((maleEndPos.z - maleStartPos.z) * animationTime / 25f + maleStartPos.z) - (animationOffset * 0.3f * (float)Math.Sin(((float)animationTime / 25f) * 3.14285f));
			maleModel.SetLocalScale(new Vector3(scale,scale,scale));
			maleModel.SetLocalPosition(new Vector3(xPos,yPos,zPos));
			// At tick 25 the poses reach their end values, apart from a tiny sine residue because
			// 3.14285 is not exactly pi. Stopping by name matches the string start in changeSex,
			// and the rest of this block still runs before the coroutine halts at its next yield.
			if (animationTime >= 25) {
				StopCoroutine("roleModelAnimation");
				// Resetting to 0 lets changeSex run again.
				animationTime = 0;
				// The newly chosen model plays its cast animation and its voice clip.
				if(sex==1){
					maleModel.CurrentAnimator.SetTrigger(HashIDs.Instance.castTrigger4);
					as_m.Play();
				}
				else{
					femaleModel.CurrentAnimator.SetTrigger(HashIDs.Instance.castTrigger4);
					as_f.Play();
				}
				maleModel.SetLocalRotation(standRotation);
				femaleModel.SetLocalRotation(standRotation);
				maleModel.CurrentAnimator.SetBool(HashIDs.Instance.runBool, false);
				femaleModel.CurrentAnimator.SetBool(HashIDs.Instance.runBool, false);
			}
		}
	}
	
	public void RandomName(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Rolls a new name for the current sex, which also replaces that sex's cached name.
		textBox.Text = randomName(sex);
	}
	
	public void EnterGame(dfControl control, dfMouseEventArgs mouseEvent)
	{
		string name = textBox.Text;
		if (sex == 0)
		{
			CommonUtil.DisplayHint("select_sex_first");
            return;
        }
		// Sends tutorial state 28 with sex - 1 (0 male, 1 female) and the typed name; the wait
		// overlay stays up until ChangeNameResult stops it.
		Tutorial.GetInstance().SendStateComplete(28, sex - 1, name);
		WaitUIHandle.Start(20, "wait_server_tip_default");
	}
	
	public void ChangeNameResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		// response_type arrives as a string, and 0 means accepted. Any other value only closes the
		// wait overlay, which leaves the screen open for another try.
		if (Convert.ToInt32(msg["response_type"] as string) == 0)
		{
            // The name is read from the text box at reply time.
            GameData.roleProperty.Name = textBox.Text;
			ThirdPartyAPI.CreateRole();
			Tutorial.GetInstance().SendDotComplete(3, 1);
			ThirdPartyAPI.AdTrackReportCreateRole();
			dfTweenFloat tween = createUI.Find("Shade").GetComponent<dfTweenFloat>();
			tween.Play();
			// Unhooking Enter stops a second submission during the two-second fade.
			enter.Click -= EnterGame;
			StartCoroutine(delaySelectEnd());
        }
	}
	
	/// <summary>
	/// Waits for the shade fade, then destroys the whole view (the root panel's parent) and calls
	/// SelectRoleEnd. Without a FirstScene object or component, nothing is destroyed.
	/// </summary>
	IEnumerator delaySelectEnd() {
		yield return new WaitForSeconds(2.0f);
		GameObject go = GameObject.FindWithTag("FirstScene");
		if(go!=null){
			FirstScene firstFcene = go.GetComponent<FirstScene>();
			if(firstFcene!=null){
				Destroy(gameObject.transform.parent.gameObject);
				firstFcene.SelectRoleEnd();
			}
		}
	}
	
	public static void Create()
	{
		GameObject go = ViewController.CreateView ("UIPanel/Tutorial/CreateRoleView");
        // The search includes inactive children. createUI must be set before Init, because every
        // control lookup there goes through it.
        Transform[] componentArr = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < componentArr.Length; ++i)
		{
			Transform child = componentArr[i];
			if (child.name == "CREATEROLE_RootPanel")
			{
				CreateRole cpu = child.gameObject.AddComponent<CreateRole>();
                cpu.createUI = child.GetComponent<dfControl>();
                cpu.Init();
			}
			if(child.name=="Background")
				child.gameObject.GetComponent<dfTextureSprite>().Texture = ResourceManager.Instance.LoadResource("Bkg/View/create_character") as Texture;
		}
		
	}
}
