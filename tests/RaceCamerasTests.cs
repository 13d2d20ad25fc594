using System.Linq;
using UnityEngine;
using Xunit;

// The race's cameras, minimap, section occlusion, effects and sound, in the race as
// RaceTests starts and drives it.
public partial class RaceTests
{
	static Transform MainCamera
	{
		get { return Camera.main.transform; }
	}

	// The camera's roll, -180 to 180 degrees.
	static float Roll
	{
		get { return Mathf.DeltaAngle(0f, MainCamera.eulerAngles.z); }
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
	}

	// The trigger is moved 30 m ahead of the car, which drives through it at full throttle.
	static void DriveThrough(string trigger)
	{
		Transform box = GameObject.Find(trigger).transform;
		box.position = new Vector3(0f, 0f, Car.transform.position.z + 30f);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => Car.transform.position.z > box.position.z + 1f, 5);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
	}

	static bool SectionShown(int section)
	{
		return GameObject.Find("environment").transform.Find(string.Format("section_{0:D2}/scenery", section)).gameObject.activeSelf;
	}

	[Fact]
	public void TheChaseCameraFollowsTheCarsNodeInTheSettingsModeWidensWithSpeedAndTheRaceChangesItsMode()
	{
		StartRunning(ePlayMode.playmode_career, () => GAME_SETTINGS.CameraMode = eCameraMode.Medium);
		// Medium: 0.55 of the node's offset (9 up, 10 back) and 2 m lower, looking down at the car.
		Near(new Vector3(0f, 2.95f, -5.5f), MainCamera.position);
		Assert.Equal(60f, Camera.main.fieldOfView);
		Assert.True(Vector3.Angle(MainCamera.forward, Car.transform.position - MainCamera.position) < 10f);

		DriveOff();
		float behind = Car.transform.position.z - MainCamera.position.z;
		Assert.True(behind > 5.5f && behind < 9f, "behind " + behind);
		Assert.Equal(0f, Roll, 2);
		Assert.True(Camera.main.fieldOfView > 62f && Camera.main.fieldOfView < 60f + 20f * Car.MySpeed / 135f);

		// In the pause menu, the camera button moves to High, then to the hood (first person).
		Tap("HUD_PAUSE_BG");
		Tap("UICameraBtn");
		Assert.Equal(eCameraMode.High, GAME_SETTINGS.CameraMode);
		Near(Car.transform.position + new Vector3(0f, 3.8f, -7f), MainCamera.position);
		Assert.Equal(55f, Camera.main.fieldOfView);
		Tap("UICameraBtn");
		Assert.Equal(eCameraMode.first_person, GAME_SETTINGS.CameraMode);
		Near(Car.transform.position + new Vector3(0f, 0.75f, 0.5f), MainCamera.position);
		Near(Car.transform.forward, MainCamera.forward);
	}

	// The chase camera's roll in a race steered by tilt (0.6 to the right): without a controller
	// (the keyboard gone, as on a phone) or with one, and with the stabilisation setting on or off.
	static float RollWithTilt(bool hasController, eActiveState stabilisation)
	{
		StartRace(ePlayMode.playmode_career, () =>
		{
			GAME_SETTINGS.ControlType = eControlType.autoaccel;
			GAME_SETTINGS.CameraMode = eCameraMode.Medium;
			GAME_SETTINGS.StabilityState = stabilisation;
		});
		if (!hasController)
		{
			RRInput.Instance.SetAnotherController(eControllerType.Keyboard);
		}
		Fresh.RunUntil(() => State == GameState.GameRunning, 15);
		EngineHost.SetAcceleration(new Vector3(0.3f, 0f, -1f));
		EngineHost.Seconds(2f);
		Assert.Equal(0.6f, Car.Steer, 3);
		return Roll;
	}

	[Fact]
	public void WithTiltAndNoControllerTheChaseCameraRollsAgainstTheSteeringOtherwiseItStaysLevel()
	{
		Assert.Equal(-8f * 0.6f, RollWithTilt(false, eActiveState.enabled), 1);
		Assert.Equal(0f, RollWithTilt(true, eActiveState.enabled), 2);
		Assert.Equal(0f, RollWithTilt(false, eActiveState.disabled), 2);
	}

	static void FinishToTheReplay()
	{
		Car.OnFinishRace();
		Fresh.RunUntil(() => State == GameState.GameReplay, 15);
	}

	[Fact]
	public void InTheReplayTheNearestReplayCameraLooksAtTheCarThenTheChaseCameraTakesOver()
	{
		// A drive of about 900 m, then the finish.
		StartRunning();
		DriveOff();
		Hold(KeyCode.UpArrow, 12f);
		FinishToTheReplay();
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("replayCam");
		Fresh.RunUntil(() => nodes[0].GetComponent<ReplayCamera>() != null, 1);
		for (int i = 0; i < 5; i++)
		{
			EngineHost.Seconds(0.5f);
			Assert.Equal(GameObject.Find("replaycam_01").transform.position, MainCamera.position);
			Vector3 toCar = Car.transform.position + Vector3.up * 2f - MainCamera.position;
			Assert.True(Vector3.Angle(MainCamera.forward, toCar) < 0.5f);
		}
		Assert.Equal(30f, Camera.main.fieldOfView);

		// After six game seconds the chase camera, in a mode of its own choice, follows the car
		// from behind, without widening; then the nearest node again (still the first), as the
		// car comes up to it.
		Fresh.RunUntil(() => MainCamera.position != GameObject.Find("replaycam_01").transform.position, 2);
		EngineHost.Frames(2);
		Assert.True(Vector3.Distance(MainCamera.position, Car.transform.position) < 10f);
		float fov = Camera.main.fieldOfView;
		EngineHost.Seconds(2f);
		Assert.Equal(fov, Camera.main.fieldOfView);
		Fresh.RunUntil(() => MainCamera.position == GameObject.Find("replaycam_01").transform.position, 2);
		Assert.True(Car.transform.position.z > 150f);
	}

	static Transform Minimap(string path)
	{
		return GameObject.Find(HUD).transform.Find("HUD_MINIMAP/" + path);
	}

	static Material MinimapMaterial
	{
		get { return Minimap("MM_MASK_ROOT/MM_MASK").GetComponent<Renderer>().material; }
	}

	// The track's map spans the locators: 2200 m square, from x -1100 and z 2100 (north-west).
	[Fact]
	public void TheMinimapZoomsWithSpeedTurnsWithTheCarSlidesWithItsPlaceAndShowsTheOpponent()
	{
		StartRunning();
		Assert.True(Minimap("MM_POSITION_ROOT/MM_PLAYER").gameObject.activeInHierarchy);
		Assert.False(Minimap("MM_MASK_ROOT/MM_OPPONENT_ROOT/MM_OPPONENT").gameObject.activeSelf);
		Assert.Equal(new Vector2(1f / 8f, 1f / 8f), MinimapMaterial.GetTextureScale("_MainTex"));
		Assert.Equal(0.4375f, MinimapMaterial.GetTextureOffset("_MainTex").x, 4);
		Assert.Equal(0.4375f - (2100f / 2200f - 0.5f), MinimapMaterial.GetTextureOffset("_MainTex").y, 4);

		DriveOff();
		Hold(KeyCode.RightArrow, 0.5f);
		EngineHost.Frame();
		float fact = Car.GetComponent<Rigidbody>().velocity.magnitude / 100f;
		float scale = 1f / (fact * 3f + (1f - fact) * 8f);
		Assert.True(scale > 1f / 7.5f);
		Assert.Equal(scale, MinimapMaterial.GetTextureScale("_MainTex").x, 4);
		Vector3 car = Car.transform.position;
		Assert.Equal((1f - scale) / 2f + (car.x + 1100f) / 2200f - 0.5f, MinimapMaterial.GetTextureOffset("_MainTex").x, 4);
		Assert.Equal((1f - scale) / 2f - ((2100f - car.z) / 2200f - 0.5f), MinimapMaterial.GetTextureOffset("_MainTex").y, 4);
		Assert.True(Car.transform.eulerAngles.y > 5f);
		Assert.Equal(Car.transform.eulerAngles.y, Minimap("MM_MASK_ROOT").localEulerAngles.z, 2);

		// In a tournament the opponent's marker shows, behind the player's as the player drives ahead.
		StartRunning(ePlayMode.playmode_tournament);
		Transform opponent = Minimap("MM_MASK_ROOT/MM_OPPONENT_ROOT");
		Assert.True(opponent.Find("MM_OPPONENT").gameObject.activeInHierarchy);
		float start = opponent.localPosition.y;
		DriveOff();
		Assert.True(opponent.localPosition.y < start);
	}

	// A tournament race driven in the RecordingAI mode has no opponent: the minimap shows no
	// opponent's marker and follows the car without failing.
	[Fact]
	public void InATournamentRaceWithoutTheOpponentTheMinimapShowsNoOpponentsMarker()
	{
		string log = Fresh.Logged(() =>
		{
			StartRunning(ePlayMode.playmode_tournament, null, () => CHEATS.s_debugMode = eDebugMode.RecordingAI);
			DriveOff();
		});
		Assert.Null(GameController.GetInstance().GetAI());
		Assert.False(Minimap("MM_MASK_ROOT/MM_OPPONENT_ROOT/MM_OPPONENT").gameObject.activeSelf);
		Assert.DoesNotContain("maskMapController", log);
		Assert.Equal(Car.transform.eulerAngles.y, Minimap("MM_MASK_ROOT").localEulerAngles.z, 2);
	}

	// The track's three sections (700 m each) have their scenery, ground and wall colliders.
	[Fact]
	public void OnlyThePlayersSectionAndItsNeighboursStayShownAndWithoutSectionsTheOcclusionRemovesItself()
	{
		StartRunning();
		GameObject ground1 = GameObject.Find("ground_0001_col");
		GameObject wall1 = GameObject.Find("wall_0001_col");
		Assert.True(SectionShown(1) && SectionShown(2) && !SectionShown(3));
		Assert.Null(GameObject.Find("ground_0003_col"));

		// Down the road onto the second section's ground (from 650 m), then the third's (from 1350 m):
		// each check (every twenty frames) and its fade later, only the section and its neighbours are shown.
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => Car.transform.position.z > 650f, 20);
		EngineHost.Frames(26);
		Assert.True(SectionShown(1) && SectionShown(2) && SectionShown(3));
		Fresh.RunUntil(() => Car.transform.position.z > 1350f, 20);
		EngineHost.Frames(26);
		Assert.True(!SectionShown(1) && SectionShown(2) && SectionShown(3));

		// The first section's colliders stay on while the race runs, and go with the pause.
		Assert.True(ground1.activeSelf && wall1.activeSelf);
		Tap("HUD_PAUSE_BG");
		EngineHost.Frames(21);
		Assert.False(ground1.activeSelf || wall1.activeSelf);
		EngineHost.HoldKey(KeyCode.UpArrow, false);

		// An environment without sections: the occlusion removes itself and every scenery stays.
		StartRace();
		foreach (Transform section in GameObject.Find("environment").transform.Cast<Transform>().ToArray())
		{
			section.parent = GameObject.Find("rootenv").transform;
		}
		Fresh.RunUntil(() => State == GameState.GameRunning, 15);
		Assert.True(GameController.GetInstance().OcclusionSystem == null);
		Assert.True(GameObject.Find("section_03/scenery").activeSelf);
	}

	[Fact]
	public void TheExhaustsBackfireTheReverbFollowsItsTriggersTheCrowdCheersCombosAtTheSoundEffectsVolume()
	{
		StartRunning(ePlayMode.playmode_career, () => GAME_SETTINGS.SoundFxVolume = 0.8f);
		Assert.Equal(0.8f * 0.6f, GameObject.Find("crowd_01").GetComponent<AudioSource>().volume, 4);
		Material crowd = GameObject.Find("crowd_02").GetComponent<Renderer>().material;
		Assert.Equal(new Vector2(0.5f, 1f), crowd.GetTextureScale("_MainTex"));
		float frame = crowd.GetTextureOffset("_MainTex").x;
		EngineHost.Seconds(0.25f);
		Assert.Equal(0.5f - frame, crowd.GetTextureOffset("_MainTex").x);

		// The exhausts backfire when the throttle is lifted at speed, not at a crawl.
		ParticleSystem[] backfires = new[] { "exhaust_L_01", "exhaust_L_02", "exhaust_R_01", "exhaust_R_02" }
			.Select(exhaust => Car.transform.Find(exhaust + "/" + exhaust + "_emitter").GetComponent<ParticleSystem>()).ToArray();
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.Frames(3);
		Assert.DoesNotContain(backfires, b => b.isPlaying);
		Hold(KeyCode.UpArrow, 3f);
		EngineHost.Frames(2);
		Assert.True(Car.MySpeed > 30f);
		Assert.All(backfires, b => Assert.True(b.isPlaying));

		// The reverb: on and off by the triggers across the road on their layer (19), and off at the race's end.
		AudioReverbZone reverb = Car.GetComponentInChildren<AudioReverbZone>();
		Assert.False(reverb.enabled);
		DriveThrough("rev_on");
		Assert.True(reverb.enabled);
		GameObject.Find("rev_off").layer = 0;
		DriveThrough("rev_off");
		Assert.True(reverb.enabled);
		GameObject.Find("rev_off").layer = 19;
		DriveThrough("rev_off");
		Assert.False(reverb.enabled);
		DriveThrough("rev_on");

		// Combo after combo (each from the nearest spawn point, clear of the wall) until the crowd
		// cheers one (half of them, by chance), at the sound effects' volume.
		AudioSource cheer = GameObject.Find(HUD).GetComponent<AudioSource>();
		for (int i = 0; i < 8 && !cheer.isPlaying; i++)
		{
			GameController.GetInstance().ResetToNearestSpawnPoint();
			Hold(KeyCode.UpArrow, 1.5f);
			Drift();
			EngineHost.Seconds(2f);
		}
		Assert.True(cheer.isPlaying);
		Assert.Equal(0.8f * 0.4f, cheer.volume, 4);
		Assert.Matches("ingame_crowd0[12]$", cheer.clip.name);
		ComboSoundPlayer crowdSound = GameObject.Find(HUD).GetComponent<ComboSoundPlayer>();
		System.Func<int> cheers = () => Enumerable.Range(0, 200).Count(i =>
		{
			cheer.Stop();
			crowdSound.PlayComboSound();
			return cheer.isPlaying;
		});
		Assert.InRange(cheers(), 70, 130);
		GAME_SETTINGS.CrowSound = eActiveState.disabled;
		Assert.Equal(0, cheers());

		FinishToTheReplay();
		Assert.False(reverb.enabled);
	}

	// Each dynamic object goes with the section whose ground is under it.
	[Fact]
	public void DynamicObjectsKnockedInTheRaceGoBackToTheirStartForTheReplay()
	{
		StartRunning();
		GameObject cone = GameObject.Find("dynamic_01");
		Assert.Equal("section_01", cone.transform.parent.name);
		Vector3 start = cone.transform.position;
		Rigidbody body = cone.GetComponent<Rigidbody>();
		body.velocity = new Vector3(6f, 0f, 4f);
		body.angularVelocity = new Vector3(0f, 3f, 0f);
		EngineHost.Seconds(1f);
		Assert.True(Vector3.Distance(start, cone.transform.position) > 5f);
		FinishToTheReplay();
		Assert.Equal(start, cone.transform.position);
		Assert.Equal(Quaternion.identity, cone.transform.rotation);
		Assert.Equal(Vector3.zero, body.velocity);
	}
}
