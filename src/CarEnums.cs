/*
 * The cars, tracks and upgrades. eCarType and eTrack list their members in unlock order; qty and
 * MAX count them, and car_current, stage_current and current are "not set" markers after them.
 */

public enum eCarType : int
{
	car_tomahawk_600gt = 0,
	car_intenza_gs,
	car_mizuchi_srz,
	car_radia_helix,
	car_kodora_turbo,
	car_oceana_lx,
	car_wada_r2,
	car_rohr_turbo,
	car_elixa_m12,
	car_stinger_gts,
	car_kommando_gto,
	car_avaneo_turbo,
	car_combusta_ls,
	car_tensio_gtx,
	car_hydra_gsr,
	car_tomahawk_69,
	car_vampire_svx,
	car_kunna_zxr,
	car_macero_gt,
	car_namazu_gts,
	car_vulture,
	qty,
	car_current
}

/// <summary>
/// A car's body kit: the stock body and three kits.
/// </summary>
public enum eCarStage : int
{
	CARSTAGE_BASIC = 0,
	CARSTAGE_1,
	CARSTAGE_2,
	CARSTAGE_3,
	qty,
	stage_current
}

/// <summary>
/// A car's spoilers: none, then three kits.
/// </summary>
public enum eCarSpoiler : int
{
	none = 0,
	spoiler_1,
	spoiler_2,
	spoiler_3,
	qty
}

/// <summary>
/// The parts of a costume; ToString() names the part in the saves.
/// </summary>
public enum eCostumePart : int
{
	BodyKit = 0,
	Wheel,
	WheelColor,
	WindowTint,
	SpoilerKit
}

/// <summary>
/// The items bought in the vehicle selection, numbered by a car's place i in the unlock order: the car
/// (its stock body) 1+i, its body kits 22+3i to 24+3i, the wheels (shared by all cars) 85 to 126, its
/// spoilers 127+4i to 130+4i (the first is "no spoiler").
/// </summary>
public enum eItemKeys : int
{
	none = 0,
	car_first = 1,
	bodykit_first = 22,
	wheel_first = 85,
	spoiler_first = 127,
	qty = 211
}

/// <summary>
/// Engine sound sets; GAME_SETTINGS.ar_carVolumes holds five volumes for each.
/// </summary>
public enum eCarSoundType : int
{
	Engine1 = 0,
	Engine2,
	Engine3,
	Engine4,
	Engine5
}

/// <summary>
/// The volume slots of one engine sound set.
/// </summary>
public enum eCarVolumeType : int
{
	Idle = 0,
	Low,
	Mid,
	High,
	Off
}

/// <summary>
/// The twelve career tracks, then the parking lot (practice and tutorial), scenes track_1 to track_13.
/// </summary>
public enum eTrack : int
{
	japan1 = 0,
	japan2,
	japan3,
	canyon1,
	canyon2,
	canyon3,
	sanfrancisco1,
	sanfrancisco2,
	sanfrancisco3,
	alps1,
	alps2,
	alps3,
	parking,
	MAX,
	current,
	Australia
}

/// <summary>
/// The medal of a track's best race, none to gold.
/// </summary>
public enum eMedal : int
{
	none = 0,
	bronze,
	silver,
	gold
}

/// <summary>
/// Four upgrades per panel: engine (0-3), drivetrain (4-7), handling (8-11).
/// </summary>
public enum eUpgrade : int
{
	AirFilter = 0,
	Exhaust,
	ECU,
	EngineOil,
	Clutch,
	Lubricants,
	Transmission,
	Flywheel,
	Tires,
	Suspension,
	Handbrake,
	WeightReduction,
	qty
}

public enum eUpgradeStage : int
{
	None = 0,
	Stage1,
	Stage2,
	Stage3,
	Stage4,
	qty
}

public enum eUpgradeType : int
{
	Acceleration = 0,
	TopSpeed,
	Handling,
	Braking
}

/// <summary>
/// The three upgrade panels. TurboCharger is another name for the engine panel, Performance.
/// </summary>
public enum eUpgradeCategory : int
{
	Performance = 0,
	DriveTrain,
	Handling,
	TurboCharger = Performance
}

/// <summary>
/// A car's four wheels; CAR_SPECS.GetWheelName gives each one's object name.
/// </summary>
public enum eCarWheel : int
{
	FrontLeft = 0,
	FrontRight,
	RearLeft,
	RearRight
}

/// <summary>
/// Who drives a car: the player, the AI opponent or an online opponent.
/// </summary>
public enum eCarDriver : int
{
	player = 0,
	ai,
	remote
}
