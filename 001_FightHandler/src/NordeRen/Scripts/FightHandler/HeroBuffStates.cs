/*
 * Shared fight definitions: bit-flag values for buff and debuff states, a plain three-float
 * vector, a loot record, and tuning tables for timing, power and formation positions. The flag
 * values are distinct powers of two, so several states fit in one int, combined with | and tested
 * with &. None of the static fields are const or readonly, so any code can reassign them, and
 * changing an element of an array or a FightVector changes it for every reader.
 */
namespace NordeRen.Scripts.FightHandler
{
/// <summary>
/// Each buff is its own bit. For example, Invincible | LifeSteal is 9, and (mask &amp; LifeSteal)
/// != 0 tests for it.
/// </summary>
public static class HeroBuffStates
{
	public static int Invincible = 1;
	public static int ImmunePhysical = 2;
	public static int ImmuneMagic = 4;
	public static int LifeSteal = 8;
	public static int PreventDeath = 0x10;
	public static int UndeadBless = 0x20;
	public static int KillDying = 0x40;
	public static int ImmuneSlience = 0x80;
	public static int ImmuneStun = 0x100;
	public static int ImmuneInterrupt = 0x200;
}

/// <summary>
/// Debuff bits reuse the low values (Silence is 1, the same as Invincible), so a debuff mask must
/// be kept apart from a buff mask.
/// </summary>
public static class HeroDebuffState
{
	public static int Silence = 1;
	public static int Stun = 2;
	public static int Freeze = 4;
	public static int ControlMind = 8;
}

/// <summary>
/// A mutable class rather than a struct. Assigning one to another variable shares the same
/// instance.
/// </summary>
public class FightVector
{
	public float x;

	public float y;

	public float z;

	public FightVector(float _x, float _y, float _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}
}

public class FightLoot
{
	public int objectType;
	public int attachType;
	public int attachCount;
	public int attachLevel;

	/// <summary>
	/// The empty constructor zeroes every field. The other constructor defaults attachLevel to 1.
	/// </summary>
	public FightLoot()
	{
		objectType = 0;
		attachType = 0;
		attachCount = 0;
		attachLevel = 0;
	}

	public FightLoot(int objectType, int attachType, int attachCount, int attachLevel = 1)
	{
		this.objectType = objectType;
		this.attachType = attachType;
		this.attachCount = attachCount;
		this.attachLevel = attachLevel;
	}
}

public static class FightConfig
{
	public static float HpRegeneration = 0.2f;

	public static float PowerRegeneration = 3f;

	public static int timePerRoundPVE = 90;

	public static int timePerRoundPVP = 120;

	public static int timeLoopFight = 1200;

	public static bool DEBUG = false;

	public static float killPlusPowerFactor = 0.067f;

	public static float gameLenUnit = 0.003f;

	/// <summary>
	/// FightCalculate's duration methods divide by this value to turn time into loops. 1 / 0.03 is
	/// about 33, the value of loopPerSec.
	/// </summary>
	public static float gameTimeUnit = 0.03f;

	public static int[] SpPowerConfig = new int[]
	{
		200,
		500,
		800
	};

	public static int maxFightLoop = 8000;

	public static int loopPerSec = 33;

	/// <summary>
	/// firstAttackDelay has six entries and each firstAttackDelayN has N. firstAttackDelay5 equals
	/// the first five entries of firstAttackDelay, while the others differ in some values.
	/// </summary>
	public static float[] firstAttackDelay = new float[]
	{
		0.5f,
		2.1f,
		1.4f,
		1.7f,
		1f,
		2.8f
	};

	public static float[] firstAttackDelay1 = new float[]
	{
		0.5f
	};

	public static float[] firstAttackDelay2 = new float[]
	{
		0.5f,
		2.8f
	};

	public static float[] firstAttackDelay3 = new float[]
	{
		0.5f,
		2.8f,
		1.5f
	};

	public static float[] firstAttackDelay4 = new float[]
	{
		0.5f,
		2.1f,
		1.2f,
		2.8f
	};

	public static float[] firstAttackDelay5 = new float[]
	{
		0.5f,
		2.1f,
		1.4f,
		1.7f,
		1f
	};

	public static float[] startEnterPos = new float[]
	{
		-2.5f,
		0f,
		-12f
	};

	public static float[] fightForwardDef = new float[]
	{
		12f,
		12f,
		12f
	};

	public static float battleLength = 11f;

	/// <summary>
	/// Seven entries that fall by 70 from 350 to 0, with the last two both 0.
	/// </summary>
	public static int[] initPowerConfig = new int[]
	{
		350,
		280,
		210,
		140,
		70,
		0,
		0
	};

	public static FightVector infiniteDistance = new FightVector(1000f, 1000f, 0f);

	/// <summary>
	/// Each groupDefN holds N offsets that begin at the origin, with y always 0. groupDef7 and
	/// groupDef8 add one and two entries to groupDef6.
	/// </summary>
	public static FightVector[] groupDef1 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f)
	};

	public static FightVector[] groupDef2 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(0.5f, 0f, -4f)
	};

	public static FightVector[] groupDef3 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(1f, 0f, -2f),
		new FightVector(0.5f, 0f, -4f)
	};

	public static FightVector[] groupDef4 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(-1f, 0f, -1.5f),
		new FightVector(1.5f, 0f, -3f),
		new FightVector(0.5f, 0f, -5f)
	};

	public static FightVector[] groupDef5 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(-1f, 0f, -1.5f),
		new FightVector(1.5f, 0f, -3f),
		new FightVector(-1.5f, 0f, -4.5f),
		new FightVector(0.5f, 0f, -6f)
	};

	public static FightVector[] groupDef6 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(-1f, 0f, -1.5f),
		new FightVector(1.5f, 0f, -3f),
		new FightVector(-1.5f, 0f, -4.5f),
		new FightVector(1f, 0f, -6f),
		new FightVector(0f, 0f, -8f)
	};

	public static FightVector[] groupDef7 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(-1f, 0f, -1.5f),
		new FightVector(1.5f, 0f, -3f),
		new FightVector(-1.5f, 0f, -4.5f),
		new FightVector(1f, 0f, -6f),
		new FightVector(0f, 0f, -8f),
		new FightVector(0.13f, 0f, -5f)
	};

	public static FightVector[] groupDef8 = new FightVector[]
	{
		new FightVector(0f, 0f, 0f),
		new FightVector(-1f, 0f, -1.5f),
		new FightVector(1.5f, 0f, -3f),
		new FightVector(-1.5f, 0f, -4.5f),
		new FightVector(1f, 0f, -6f),
		new FightVector(0f, 0f, -8f),
		new FightVector(0.13f, 0f, -5f),
		new FightVector(-0.33f, 0f, -7f)
	};

	public static FightVector[] reinforcementGroup = new FightVector[]
	{
		new FightVector(-1f, 0f, 2.5f),
		new FightVector(-2f, 0f, 0.5f),
		new FightVector(0.5f, 0f, -0.5f),
		new FightVector(-2.5f, 0f, -2f),
		new FightVector(2f, 0f, -3.5f),
		new FightVector(-1f, 0f, -5.5f)
	};

	/// <summary>
	/// manyiGroup and manyiAttackRange both have six entries.
	/// </summary>
	public static FightVector[] manyiGroup = new FightVector[]
	{
		new FightVector(-1.693245f, 0f, -6f),
		new FightVector(2.456527f, 0f, -7f),
		new FightVector(3.938922f, 0f, -4f),
		new FightVector(0.9600366f, 0f, -9f),
		new FightVector(-2.526772f, 0f, -10f),
		new FightVector(-0.5101686f, 0f, -11f)
	};

	public static float[] manyiAttackRange = new float[]
	{
		4.398666f,
		5.456406f,
		2.98181f,
		6.117023f,
		7.05587f,
		6.366676f
	};

	public static float[] manyiStartEnterPos = new float[]
	{
		-2.5f,
		0f,
		17f
	};

	public static FightVector myPosition = new FightVector(0f, 0f, 2f);

	public static FightVector bossPosition = new FightVector(0.6f, 0f, 8.16f);

	public static FightVector npcPosition = new FightVector(-0.1f, 0f, 5.28f);

	public static float executePhase = 0.1f;

	public static float dyingPhase = 0.25f;

	public static float healDyingPhase = 0.25f;
}
}
