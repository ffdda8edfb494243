/*
 * Places a LouLan enemy's character model in the GUI scene in one of three ranked slots. Create
 * builds the character from the enemy's ShowType, attaches this handler and calls Init, which
 * looks up the slot by the enemy's Order in static tables for outer placement, inner model offset,
 * rank label color and rank string. Init then estimates a label height from the body renderer and
 * stacks floating level and name texts above the model, plus a rank text when LouLan is closed.
 * The inner offset is applied equally to the model and its shadow.
 */
using UnityEngine;
using System.Collections.Generic;

public class LouLanHeroUIHandle : MonoBehaviour {
    /// <summary>
    /// Transform preset: x, y and z are a position, r is a rotation angle and s is a uniform scale
    /// factor.
    /// </summary>
    private class HeroModelPos
    {
        public float x;
        public float y;
        public float z;
        public float r;
        public float s;

        public HeroModelPos(float x, float y, float z, float r, float s)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.r = r;
            this.s = s;
        }
    }

    /// <summary>
    /// All four tables are keyed by Order 1 to 3, so any other Order makes Init throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<int, HeroModelPos> _heroPositions = new Dictionary<int, HeroModelPos>();

    private static readonly Dictionary<int, HeroModelPos> _innerHeroPositions = new Dictionary<int, HeroModelPos>();

    private static readonly Dictionary<int, Color32> _orderColors = new Dictionary<int, Color32>();

    private static readonly Dictionary<int, string> _orderStrs = new Dictionary<int, string>();

    static LouLanHeroUIHandle()
    {
        _heroPositions.Add(1, new HeroModelPos(0f, -0.2f, 0.6f, 90f, 0.4f));
        _heroPositions.Add(2, new HeroModelPos(-0.65f, -0.45f, 0.6f, 80f, 0.4f));
        _heroPositions.Add(3, new HeroModelPos(0.72f, -0.5f, 0.6f, 100f, 0.4f));

        _innerHeroPositions.Add(1, new HeroModelPos(-4.12f, 0f, 0f, 10f, 1.2f));
        _innerHeroPositions.Add(2, new HeroModelPos(-1.0f, 0f, 0.05f, 10f, 1.014f));
        _innerHeroPositions.Add(3, new HeroModelPos(-1.0f, 0f, -0.03f, 10f, 1.014f));

        _orderColors.Add(1, new Color32(255, 0, 203, 255));
        _orderColors.Add(2, new Color32(255, 236, 0, 255));
        _orderColors.Add(3, new Color32(0, 120, 255, 255));

        _orderStrs.Add(1, "heroRank1");
        _orderStrs.Add(2, "heroRank2");
        _orderStrs.Add(3, "heroRank3");
    }

    private void Awake()
    {

    }

    private void Init(GameObject rootGo, LouLanEnemyInfo enemyInfo)
	{
        GameObject parent = gameObject;
        // The outer preset places, turns about Y and scales the whole object; Order 2 sits left at
        // x -0.65 and Order 3 sits right at x 0.72.
        HeroModelPos pos = _heroPositions[enemyInfo.Order];
        parent.SetLayerRecursively("GUI");
        parent.SetPosition(pos.x, pos.y, pos.z);
        parent.SetRotation(0, pos.r, 0);
        parent.SetLocalScale(pos.s, pos.s, pos.s);

        rootGo.AddChild(parent);

        // The character object is expected to hold the model as child 0 and its shadow as child 1.
        GameObject model = parent.GetChild(0);
        GameObject mdlGo = model.FindGo("Model");
        GameObject body = mdlGo.FindGoRecursive("body");
        // Height comes from the body renderer's x extent capped at 0.8, then raised by 0.25 up to
        // at most 0.85 when below 0.7: an extent of 0.5 gives 0.75, 0.65 gives 0.85, 1.0 gives
        // 0.8, and a missing body keeps 0.8.
        float height = 0.8f;
        if (body != null)
        {
            height = body.GetRendererExtent().x;
            if (height > 0.8f) height = 0.8f;
        }
        if (height < 0.7f)
        {
            height += 0.25f;
            if (height > 0.85f) height = 0.85f;
        }

        GameObject shadow = parent.GetChild(1);
	    shadow.SetLocalRotation(70f, 270f, 270);
    
    
		GameObject lvGo = GameObjectExtensions.Create("3DText");

		parent.AddChild(lvGo);
        lvGo.SetLayerRecursively("GUI");
		// Labels stack on that height: the name at +0.88, the level at +1.16 and the rank text at
		// +1.43 on top.
		lvGo.SetLocalPosition(0, height + 1.16f, 0);
		TextMesh levelTextMesh = lvGo.GetTextMesh();
		levelTextMesh.SetText(string.Format("Lv{0}", enemyInfo.Level));
		levelTextMesh.SetColor(1f, 1f, 1f);
		levelTextMesh.SetCharacterSize(0.02f);
		levelTextMesh.SetFontSize(40);
        levelTextMesh.SetColor(1.02222222222222f, 0.951111111111111f, 0.893333333333333f);

		GameObject nameGo = GameObjectExtensions.Create("3DText");

		parent.AddChild(nameGo);
        nameGo.SetLayerRecursively("GUI");
		nameGo.SetLocalPosition(0, height + 0.88f, 0);
		TextMesh name = nameGo.GetTextMesh();
		name.SetText(enemyInfo.Name);
		name.SetColor(1f, 1f, 1f);
        name.SetCharacterSize(0.02f);
        name.SetFontSize(40);
        name.SetColor(1.13333333333333f, 0.231111111111111f, 0.697777777777778f);

        if (!LouLanUIHandle.Instance._louLanData.IsOpen)
        {
            GameObject orderGo = GameObjectExtensions.Create("3DText");

            parent.AddChild(orderGo);
            orderGo.SetLayerRecursively("GUI");
            orderGo.SetLocalPosition(0, height + 1.43f, 0);
            TextMesh order = orderGo.GetTextMesh();
            order.SetText(StrDict.GetStr(_orderStrs[enemyInfo.Order]));
            order.SetCharacterSize(0.02f);
            order.SetFontSize(40);
            order.SetColor(_orderColors[enemyInfo.Order]);
        }

        HeroModelPos innerPos = _innerHeroPositions[enemyInfo.Order];
        Vector3 roat = model.GetLocalRotation();
        // Only the X angle of the model's existing rotation is replaced, and the inner scale
        // multiplies the current scale rather than overwriting it.
        roat.x = innerPos.r;
        model.SetLocalRotation(roat);
        model.SetLocalPosition(innerPos.x, innerPos.y, innerPos.z);
        model.SetLocalScale(innerPos.s * model.GetLocalScale());

        // The shadow takes the same offset and scale factor so it stays under the moved model.
        shadow.SetLocalPosition(innerPos.x, innerPos.y, innerPos.z);
        shadow.SetLocalScale(innerPos.s * shadow.GetLocalScale());
    }

    public static GameObject Create(GameObject rootGo, LouLanEnemyInfo enemyInfo)
    {
        GameObject newEneObj = HeroModel.CreateCharByTypeID(enemyInfo.ShowType);
        LouLanHeroUIHandle script = newEneObj.AddComponent<LouLanHeroUIHandle>();
        script.Init(rootGo, enemyInfo);

        return newEneObj;
    }
}
