/// <summary>
/// Lists the kinds of booster, boss, particle, streak, item, text and transform effects as plain
/// enumerations. Each is numbered from zero in declaration order, so inserting a member shifts the
/// value of every later one.
/// </summary>
public enum BOOSTER_FX_TYPE
{
	DestroyObject,
	ShuffleBoardIn,
	ShuffleBoardOut,
	RemoveColorCube,
	NoTimeLimitation,
	StunBoss,
	SwapCubeIn,
	SwapCubeOut,
};



public enum BOSS_FX_TYPE
{
	BOSS_ATTACK_TRAIL
};



/// <summary>
/// Ranks run from Shiny at 0 to Brilliant at 3 in declaration order.
/// </summary>
public enum COMBO_STREAK
{
	Shiny,
	Radiant,
	Dazzling,
	Brilliant
};



public enum PARTICLE_FX_TYPE
{
	SHATTERED_GEM,
	COLLECTED_GEM,
	MUD_PARTICLE,
	TAR_PARTICLE,
	DARK_SPORE_PARTICLE,
};



public enum POPUP_IN_SCENE_EVENT_TYPE
{
	SPAWN,
	DESPAWN,
	SPAWN_SPECIAL,
	DESPAWN_ALL,
};



public enum STREAK_FX_TYPE
{
	VERTICAL,
	HORISONTAL,
	SURROUND,
	COLOR,
	GRANDCROSS,
	LARGESURROUNDBOMB,
	TIMESURROUNDBOMB,
	THUNDER,
	MULTICOLORCHILD,
	CHARGE,
	CHARGESURROUND,
	CHARGEHORISONTAL,
	CHARGEVERTICAL,
	CHARGEGRANDCROSS,
	CHARGECOLOR
};



public enum STUFF_FX_TYPE
{
	MiniGemstone,
	SpiritPowder,
	SmokeBomb,
	MiniGrenade,
	PixieDust,
	StonePowder,
	ShadowDust,
	SleepingPowder,
	SmallGemstone,
	MiniSnack,
	SmallBattery,
	SmallGrenade,
	PixieWing,
	SmallBoobyTrap,
	Snack,
	PrismPowder,
	BoobyTrap,
	TeleportStone,
	CelestialKey,
	BigSnack,
	LargeBattery,
	RedStick,
	GreenStick,
	VioletStick,
	PinkStick
};



public enum TEXT_FX_TYPE
{
	WHAT
};



/// <summary>
/// NONE is 0, the value of an unset field of this type. COUNT sits between PARENT and
/// GLOBAL_POSITION, so its value is 7, not the number of members.
/// </summary>
public enum TRANS_TYPE
{
	NONE,
	POSITION,
	ROTATION,
	SCALE,
	COLOR,
	NUMBER,
	PARENT,
	COUNT,
	GLOBAL_POSITION,
	NUMBER_TEXTCTRL
};
