/*
 * The cars: their unlock order, their fully upgraded figures, which of them are unlocked, the
 * current car and each car's acceleration tuning, saved through PlayerPrefsExt. An index is a
 * position in the unlock order. A fresh career has only the first car unlocked. Also each car's
 * engine sound set and paints, the showroom car that the menus show, built with its costume, and
 * the race's cars, made from the car's model.
 */
using UnityEngine;

public class CAR_SPECS
{
	private const string KEY_CAR_UNLOCKED = "CAR_UNLOCKED_";
	private const string KEY_CURRENT_CAR_INDEX = "CURRENT_CAR_INDEX";
	private const string KEY_CAR_ACCELERATION = "CAR_ACCELERATION_";

	// The showroom car prefab, its body kits' object name, the main menu's tyre smoke and the lens flares' layer.
	private const string SHOWROOM_CAR_PATH = "Prefabs/Cars/Showroom/";
	private const string MAIN_MENU_SMOKE_PATH = "Prefabs/UI/Effects/tiresmoke_mainmenu";
	private const string BODY_KIT_NAME = "bodykit_";
	private const int LENSFLARE_LAYER = 11;

	/// <summary>
	/// What the car sounds like and the paints it comes in.
	/// </summary>
	public class Specs
	{
		public eCarSoundType CarSoundType;
		public Color[] Colors;
	}

	/// <summary>
	/// The object names of the wheels, per eCarWheel.
	/// </summary>
	private static readonly string[] ar_wheelNames = new string[] { "wheel_FL", "wheel_FR", "wheel_RL", "wheel_RR" };

	/// <summary>
	/// The body paints, the same for every car.
	/// </summary>
	private static readonly Color[] ar_bodyColors = new Color[]
	{
		new Color(0.80f, 0.80f, 0.80f),	// silver
		new Color(0.95f, 0.95f, 0.95f),	// white
		new Color(0.08f, 0.08f, 0.08f),	// black
		new Color(0.40f, 0.40f, 0.42f),	// gunmetal
		new Color(0.75f, 0.05f, 0.05f),	// red
		new Color(0.45f, 0.02f, 0.05f),	// maroon
		new Color(0.95f, 0.40f, 0.05f),	// orange
		new Color(0.95f, 0.80f, 0.05f),	// yellow
		new Color(0.55f, 0.85f, 0.10f),	// lime
		new Color(0.05f, 0.45f, 0.15f),	// green
		new Color(0.05f, 0.60f, 0.60f),	// teal
		new Color(0.30f, 0.65f, 0.95f),	// sky blue
		new Color(0.05f, 0.20f, 0.75f),	// blue
		new Color(0.05f, 0.08f, 0.30f),	// navy
		new Color(0.45f, 0.15f, 0.70f),	// purple
		new Color(0.95f, 0.35f, 0.65f),	// pink
		new Color(0.85f, 0.70f, 0.45f),	// gold
		new Color(0.45f, 0.30f, 0.15f)	// bronze
	};

	/// <summary>
	/// The engine sound set per eCarType.
	/// </summary>
	private static readonly eCarSoundType[] ar_carSoundTypes = new eCarSoundType[]
	{
		eCarSoundType.Engine1,	// tomahawk_600gt
		eCarSoundType.Engine1,	// intenza_gs
		eCarSoundType.Engine1,	// mizuchi_srz
		eCarSoundType.Engine1,	// radia_helix
		eCarSoundType.Engine2,	// kodora_turbo
		eCarSoundType.Engine2,	// oceana_lx
		eCarSoundType.Engine2,	// wada_r2
		eCarSoundType.Engine2,	// rohr_turbo
		eCarSoundType.Engine3,	// elixa_m12
		eCarSoundType.Engine3,	// stinger_gts
		eCarSoundType.Engine4,	// kommando_gto
		eCarSoundType.Engine3,	// avaneo_turbo
		eCarSoundType.Engine3,	// combusta_ls
		eCarSoundType.Engine3,	// tensio_gtx
		eCarSoundType.Engine4,	// hydra_gsr
		eCarSoundType.Engine4,	// tomahawk_69
		eCarSoundType.Engine4,	// vampire_svx
		eCarSoundType.Engine4,	// kunna_zxr
		eCarSoundType.Engine5,	// macero_gt
		eCarSoundType.Engine5,	// namazu_gts
		eCarSoundType.Engine5	// vulture
	};

	/// <summary>
	/// The figures of the car that races next: its stock figures (initCarProperty), then those with
	/// the player's upgrades (initCarStats).
	/// </summary>
	public static CarStats CAR_STATS;

	private static readonly eCarType[] ar_carUnlockOrder = new eCarType[]
	{
		eCarType.car_tomahawk_600gt,
		eCarType.car_intenza_gs,
		eCarType.car_mizuchi_srz,
		eCarType.car_radia_helix,
		eCarType.car_kodora_turbo,
		eCarType.car_oceana_lx,
		eCarType.car_wada_r2,
		eCarType.car_rohr_turbo,
		eCarType.car_elixa_m12,
		eCarType.car_stinger_gts,
		eCarType.car_kommando_gto,
		eCarType.car_avaneo_turbo,
		eCarType.car_combusta_ls,
		eCarType.car_tensio_gtx,
		eCarType.car_hydra_gsr,
		eCarType.car_tomahawk_69,
		eCarType.car_vampire_svx,
		eCarType.car_kunna_zxr,
		eCarType.car_macero_gt,
		eCarType.car_namazu_gts,
		eCarType.car_vulture
	};

	/// <summary>
	/// Fully upgraded figures per eCarType: acceleration, top speed, handling, braking.
	/// </summary>
	private static readonly CarStats[] ar_carMaxStats = new CarStats[]
	{
		new CarStats(0.40f, 0.42f, 0.45f, 0.40f),	// tomahawk_600gt
		new CarStats(0.42f, 0.44f, 0.46f, 0.42f),	// intenza_gs
		new CarStats(0.44f, 0.45f, 0.48f, 0.43f),	// mizuchi_srz
		new CarStats(0.45f, 0.47f, 0.47f, 0.45f),	// radia_helix
		new CarStats(0.47f, 0.48f, 0.50f, 0.46f),	// kodora_turbo
		new CarStats(0.48f, 0.50f, 0.51f, 0.48f),	// oceana_lx
		new CarStats(0.52f, 0.53f, 0.54f, 0.51f),	// wada_r2
		new CarStats(0.54f, 0.55f, 0.55f, 0.53f),	// rohr_turbo
		new CarStats(0.55f, 0.57f, 0.57f, 0.55f),	// elixa_m12
		new CarStats(0.57f, 0.58f, 0.59f, 0.56f),	// stinger_gts
		new CarStats(0.59f, 0.60f, 0.58f, 0.58f),	// kommando_gto
		new CarStats(0.60f, 0.62f, 0.61f, 0.60f),	// avaneo_turbo
		new CarStats(0.62f, 0.63f, 0.63f, 0.61f),	// combusta_ls
		new CarStats(0.66f, 0.67f, 0.66f, 0.65f),	// tensio_gtx
		new CarStats(0.68f, 0.69f, 0.68f, 0.67f),	// hydra_gsr
		new CarStats(0.70f, 0.71f, 0.69f, 0.68f),	// tomahawk_69
		new CarStats(0.72f, 0.73f, 0.71f, 0.70f),	// vampire_svx
		new CarStats(0.74f, 0.75f, 0.73f, 0.72f),	// kunna_zxr
		new CarStats(0.76f, 0.77f, 0.75f, 0.74f),	// macero_gt
		new CarStats(0.78f, 0.79f, 0.77f, 0.76f),	// namazu_gts
		new CarStats(0.85f, 0.85f, 0.82f, 0.80f)	// vulture
	};

	public static int GetProgressTotal()
	{
		return ar_carUnlockOrder.Length;
	}

	public static eCarType GetCarUnlockOrder(int index)
	{
		return ar_carUnlockOrder[index];
	}

	public static int GetCarIndex(eCarType car)
	{
		return System.Array.IndexOf(ar_carUnlockOrder, car);
	}

	public static bool IsCarLocked(int index)
	{
		return !PlayerPrefsExt.GetBool(KEY_CAR_UNLOCKED + index, false);
	}

	public static void UnlockCar(int index)
	{
		PlayerPrefsExt.SetBool(KEY_CAR_UNLOCKED + index, true);
	}

	public static void LockCar(int index)
	{
		PlayerPrefsExt.SetBool(KEY_CAR_UNLOCKED + index, false);
	}

	public static int GetCurrentCarIndex()
	{
		return PlayerPrefsExt.GetInt(KEY_CURRENT_CAR_INDEX, 0);
	}

	public static void SetCurrentCarIndex(int index)
	{
		PlayerPrefsExt.SetInt(KEY_CURRENT_CAR_INDEX, index);
	}

	public static eCarType GetCurrentCar()
	{
		return GetCarUnlockOrder(GetCurrentCarIndex());
	}

	public static CarStats GetCarMaxStats(eCarType car)
	{
		return ar_carMaxStats[(int)car];
	}

	/// <summary>
	/// The acceleration tuning slider, 0 (acceleration) to 1 (top speed); 0.5 until the player moves
	/// it.
	/// </summary>
	public static float GetAcceleration(eCarType car)
	{
		return GetTuning(KEY_CAR_ACCELERATION, car);
	}

	// The other tuning sliders, saved like the acceleration: 0 to 1, 0.5 until the player moves them.
	private const string KEY_CAR_SUSPENSION = "CAR_SUSPENSION_";
	private const string KEY_CAR_STEERING = "CAR_STEERING_";
	private const string KEY_CAR_WEIGHT_DISTRIBUTION = "CAR_WEIGHT_DISTRIBUTION_";

	private static float GetTuning(string key, eCarType car)
	{
		return Mathf.Clamp01(PlayerPrefsExt.GetFloat(key + car, 0.5f));
	}

	private static void SetTuning(string key, eCarType car, float value)
	{
		PlayerPrefsExt.SetFloat(key + car, Mathf.Clamp01(value));
	}

	public static void SetAcceleration(eCarType car, float value)
	{
		SetTuning(KEY_CAR_ACCELERATION, car, value);
	}

	public static float GetSuspensionAdjustment(eCarType car)
	{
		return GetTuning(KEY_CAR_SUSPENSION, car);
	}

	public static void SetSuspensionAdjustment(eCarType car, float value)
	{
		SetTuning(KEY_CAR_SUSPENSION, car, value);
	}

	public static float GetSteeringSensitivity(eCarType car)
	{
		return GetTuning(KEY_CAR_STEERING, car);
	}

	public static void SetSteeringSensitivity(eCarType car, float value)
	{
		SetTuning(KEY_CAR_STEERING, car, value);
	}

	public static float GetWeigthDistribution(eCarType car)
	{
		return GetTuning(KEY_CAR_WEIGHT_DISTRIBUTION, car);
	}

	public static void SetWeigthDistribution(eCarType car, float value)
	{
		SetTuning(KEY_CAR_WEIGHT_DISTRIBUTION, car, value);
	}

	/// <summary>
	/// The car's data sheet (its texts are language keys numbered by the car's eCarType value).
	/// </summary>
	public static sDynoSpec GetCarDynoSpec(eCarType car)
	{
		return new sDynoSpec((int)car);
	}

	public static void initCarProperty()
	{
		CAR_STATS = GetCarMaxStats(CONST.CAR_TYPE);
	}

	public static void initCarStats(CarStats stats)
	{
		CAR_STATS = stats;
	}

	public static Specs GetCarSpecs(eCarType car)
	{
		Specs specs = new Specs();
		specs.CarSoundType = ar_carSoundTypes[(int)car];
		specs.Colors = ar_bodyColors;
		return specs;
	}

	public static string GetWheelName(eCarWheel wheel)
	{
		return ar_wheelNames[(int)wheel];
	}

	/// <summary>
	/// The car's name as shown: its type without the "car_" prefix, in capitals.
	/// </summary>
	public static string GetCarNameByIndex(eCarType car)
	{
		return car.ToString().Substring(4).Replace('_', ' ').ToUpperInvariant();
	}

	/// <summary>
	/// Every body kit takes the car's paint; a car with a single paint has none to choose.
	/// </summary>
	public static bool IsCarColorChangeable(eCarType car, eCarStage stage)
	{
		return GetCarSpecs(car).Colors.Length > 1;
	}

	/// <summary>
	/// Every wheel takes a colour; the other items (a car, a body kit, a spoiler) have none.
	/// </summary>
	public static bool IsWheelColorChangeable(eItemKeys item)
	{
		return item >= eItemKeys.wheel_first && item < eItemKeys.spoiler_first;
	}

	/// <summary>
	/// Lets the car hide the lens flares behind it: its collision mesh joins the flares' layer.
	/// </summary>
	public static void AddLensFlareCollider(GameObject car)
	{
		GameObject carCol = car.transform.Find("car_col").gameObject;
		carCol.layer = LENSFLARE_LAYER;
		carCol.AddComponent<MeshCollider>();
	}

	/// <summary>
	/// The car as the menus show it: its showroom prefab with the costume's body kit, spoiler
	/// (0 is none) and wheel model on each wheel. With applyColors it is also painted: the body in
	/// bodyColor, the wheels and windows in the costume's colours.
	/// </summary>
	public static GameObject CreateShowRoomCar(eCarType car, CarCostume costume, bool applyColors = false, int bodyColor = 0)
	{
		GameObject carGO = Object.Instantiate(Resources.Load(SHOWROOM_CAR_PATH + car)) as GameObject;
		for (int kit = 0; kit < (int)eCarStage.qty; kit++)
		{
			carGO.transform.Find(BODY_KIT_NAME + kit).gameObject.SetActive(kit == costume.bodyKit);
		}
		CAR_CUSTOMIZATION.CustomizeCarSpoiler(ref carGO, car, costume.spoiler, true);
		WHEEL_SPECS.ApplyWheelShader(carGO, car, true, costume);

		if (applyColors)
		{
			CAR_CUSTOMIZATION.CustomizeMaskColor(ref carGO, ar_bodyColors[bodyColor], "car");
			CAR_CUSTOMIZATION.CustomizeMaskColor(ref carGO, WHEEL_SPECS.GetWheelColors()[costume.wheelColor], "wheel");
			CAR_CUSTOMIZATION.CustomizeMaskColor(ref carGO, WINDOW_SPECS.GetWindowColors()[costume.windowColor], "window");
		}
		return carGO;
	}

	/// <summary>
	/// Gives the car its sound controller. The player's own car keeps its pitch; the other drivers'
	/// cars are heard with the Doppler shift as they pass.
	/// </summary>
	public static CarSoundController SetupSound(ref GameObject car, eCarDriver driver)
	{
		CarSoundController sound = car.AddComponent<CarSoundController>();
		sound.SetDopplerEffect(driver == eCarDriver.player ? 0f : 1f);
		return sound;
	}

	/// <summary>
	/// The tyre smoke of the main menu's car, between its rear wheels.
	/// </summary>
	public static ParticleSystem SetupMainMenuParticles(ref GameObject car)
	{
		GameObject smoke = Object.Instantiate(Resources.Load(MAIN_MENU_SMOKE_PATH)) as GameObject;
		smoke.transform.parent = car.transform;
		smoke.transform.localPosition = (car.transform.Find(GetWheelName(eCarWheel.RearLeft)).localPosition
			+ car.transform.Find(GetWheelName(eCarWheel.RearRight)).localPosition) / 2f;
		return smoke.GetComponent<ParticleSystem>();
	}

	public const string CARNAME_PLAYER = "PlayerCar";
	public const string CARNAME_AI = "AICar";
	public const string CARNAME_REMOTE = "RemoteCar";
	public const string HEAD_FLARE_NAME = "flare_head";
	public const string TAIL_FLARE_NAME = "flare_tail";

	/// <summary>
	/// The race's cars: the car's model, with a Rigidbody, its sounds, the driver's controller and the
	/// driver (whose steering wheel turns with the car's steering) in its body.
	/// </summary>
	private static GameObject CreateRaceCar(eCarType car, string name, eCarDriver role, System.Type driver)
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Cars/" + car));
		go.name = name;
		go.AddComponent<Rigidbody>();
		SetupSound(ref go, role).Init(GetCarSpecs(car).CarSoundType, true);
		((carBase)go.AddComponent(driver)).Driver = role;
		go.transform.Find("body/driver").gameObject.AddComponent<DriverController>();
		return go;
	}

	public static GameObject CreatePlayerCarPrefab()
	{
		return CreateRaceCar(CONST.CAR_TYPE, CARNAME_PLAYER, eCarDriver.player, typeof(carController));
	}

	public static GameObject CreateAICarPrefab()
	{
		return CreateRaceCar(CONST.AICAR_TYPE, CARNAME_AI, eCarDriver.ai, typeof(AICar));
	}

	/// <summary>
	/// The remote player's car (its look is the model's own).
	/// </summary>
	public static GameObject CreateRemoteCarPrefab(eCarType car, CarCostume costume)
	{
		return CreateRaceCar(car, CARNAME_REMOTE, eCarDriver.remote, typeof(carRemote));
	}

	/// <summary>
	/// Lens flares of the given scale on the car's headlights (carBase.ActivateHeadLightLensFlares
	/// shows and hides them) and on its tail lights.
	/// </summary>
	public static void AddLensFlares(GameObject car, float scale, bool headLights, bool tailLights)
	{
		for (int side = -1; side <= 1; side += 2)
		{
			if (headLights)
			{
				AddFlare(car, HEAD_FLARE_NAME, new Vector3(0.7f * side, 0.6f, 2.1f), scale);
			}
			if (tailLights)
			{
				AddFlare(car, TAIL_FLARE_NAME, new Vector3(0.7f * side, 0.7f, -2.1f), scale);
			}
		}
	}

	private static void AddFlare(GameObject car, string name, Vector3 position, float scale)
	{
		GameObject flare = new GameObject(name + (position.x < 0f ? "_L" : "_R"));
		flare.transform.parent = car.transform;
		flare.transform.localPosition = position;
		flare.transform.localScale = Vector3.one * scale;
	}
}
