/*
 * Opens the recruit preview window. Create adds the prefab centred under rootGo and passes its
 * TuJianBase control and the preview data to the hero catalog when type is 1, otherwise to
 * TuJianZhengYing. Start wires the close button to Clear, which destroys the window, and assigns
 * the book background texture.
 */
using System.Collections.Generic;
using UnityEngine;
public class RecruitPreviewUIHandle : MonoBehaviour
{
	private dfControl closeBtn;

	private void Awake()
	{
	}

	private void Start()
	{
		this.closeBtn = base.gameObject.transform.Find("TuJianCloseBtn").gameObject.GetdfControl();
		this.closeBtn.Click += new MouseEventHandler(this.Clear);
		dfTextureSprite dfTextureSprite = base.gameObject.transform.Find("TextureBook").gameObject.GetComponent<dfTextureSprite>();
		dfTextureSprite.Texture = (ResourceManager.Instance.LoadResource("Bkg/Texture/book_new") as Texture);
	}

	private void OnDestroy()
	{
		this.closeBtn.Click -= new MouseEventHandler(this.Clear);
	}

	public void Clear(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		GameObjectExtensions.Destroy(base.gameObject, false);
	}

	public static void Create(GameObject rootGo, Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> previewData, int type = 1)
	{
		dfControl dfControl = rootGo.GetdfControl().AddPrefabConcentric("UIPanel/JiuGuan/RecruitPreview");
		dfControl.AddComponent<RecruitPreviewUIHandle>();
		// Any type other than 1 takes the faction branch, which is not given the type argument.
		if (type == 1)
		{
			TuJianHeroUIHandle.CreatePreview(dfControl.gameObject.FindCtl("TuJianBase"), previewData, type);
		}
		else
		{
			TuJianZhengYing.CreatePreview(dfControl.gameObject.FindCtl("TuJianBase"), previewData);
		}
	}
}
