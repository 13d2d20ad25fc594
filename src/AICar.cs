/*
 * The tournament's opponent. It has no physics of its own: its replayer plays back a recorded race
 * (a ReplayXML of snapshots, one per physics step, loaded as the resource AI_REPLAY_PATH + track;
 * an absent recording loads as an empty one) from the start of the race, and the car takes each
 * snapshot's pose and driving figures. The recorded scores count at the track's AI multiplier for
 * the game's difficulty (GAME_SETTINGS.GetAiCarScoreMultiplier, lower after each loss); the HUD
 * shows the score reached so far, and the replay's last score is the one to beat
 * (CHEATS.s_forceReplayScore replaces it when set). A race driven in the RecordingAI debug mode
 * is written as the track's recording (WriteReplay), for the AI to read back.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class AICar : carBase
{
	public const string AI_REPLAY_PATH = "AIReplays/replay_";

	public class Replayer
	{
		/// <summary>
		/// When set, the playback follows the snapshots' times in game time; otherwise it takes one
		/// snapshot per physics step.
		/// </summary>
		public bool UseFixedUpdateMultiplier;

		private ReplayXML m_replay = new ReplayXML();
		private float m_scoreMult = 1f;
		private float m_time;
		private int m_index;
		private bool m_isPaused = true;

		public static string ResourceName(eTrack track)
		{
			return AI_REPLAY_PATH + track;
		}

		public void ReadReplay()
		{
			TextAsset asset = Resources.Load(ResourceName(CONST.TRACK_TYPE), typeof(TextAsset)) as TextAsset;
			m_replay = asset == null ? new ReplayXML()
				: (ReplayXML)new XmlSerializer(typeof(ReplayXML)).Deserialize(new StringReader(asset.text));
			m_scoreMult = GAME_SETTINGS.GetAiCarScoreMultiplier(CONST.TRACK_TYPE, GAME_SETTINGS.GameDifficulty);
			m_index = 0;
			m_time = 0f;
		}

		/// <summary>
		/// Drops the snapshots before the recorded car first moves, so the AI sets off with the race.
		/// </summary>
		public void SkipIdleFrames()
		{
			int idle = m_replay.m_arSnapshots.FindIndex(s => s.motorSpeed > 0f || s.speed > 0f);
			if (idle > 0)
			{
				float start = m_replay.m_arSnapshots[idle].time;
				m_replay.m_arSnapshots.RemoveRange(0, idle);
				m_replay.m_arSnapshots.ForEach(s => s.time -= start);
			}
		}

		public void pause()
		{
			m_isPaused = true;
		}

		public void play()
		{
			m_isPaused = false;
		}

		/// <summary>
		/// The snapshot reached after one more physics step, or null while paused or without snapshots.
		/// </summary>
		public snapShot Step(float deltaTime)
		{
			if (m_isPaused || m_replay.m_arSnapshots.Count == 0)
			{
				return null;
			}
			if (UseFixedUpdateMultiplier)
			{
				m_time += deltaTime;
				while (m_index + 1 < m_replay.m_arSnapshots.Count && m_replay.m_arSnapshots[m_index + 1].time <= m_time)
				{
					m_index++;
				}
			}
			else if (m_index + 1 < m_replay.m_arSnapshots.Count)
			{
				m_index++;
			}
			return m_replay.m_arSnapshots[m_index];
		}

		public long Score(snapShot snap)
		{
			return snap == null ? 0 : (long)(snap.score * m_scoreMult);
		}

		public long FinalScore()
		{
			int count = m_replay.m_arSnapshots.Count;
			return Score(count > 0 ? m_replay.m_arSnapshots[count - 1] : null);
		}

		/// <summary>
		/// Writes a race's recording as the current track's AI replay (under the project's resources).
		/// </summary>
		public static void WriteReplay(Recorder.Replay replay)
		{
			ReplayXML xml = new ReplayXML();
			for (int i = 0; i < replay.m_nbSnaps; i++)
			{
				xml.m_arSnapshots.Add(replay.m_arSnaps[i]);
			}
			string file = Path.Combine(Application.dataPath, "Resources", ResourceName(CONST.TRACK_TYPE) + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (StreamWriter writer = new StreamWriter(file))
			{
				new XmlSerializer(typeof(ReplayXML)).Serialize(writer, xml);
			}
		}
	}

	public Replayer m_replayer = new Replayer();
	private bool m_isRunning;

	protected override void Awake()
	{
		base.Awake();
		m_body.isKinematic = true;
	}

	public long GetFinalReplayerTotalScore()
	{
		return CHEATS.s_forceReplayScore != -1 ? CHEATS.s_forceReplayScore : m_replayer.FinalScore();
	}

	void OnGameStart(DMEvent evt)
	{
		m_isRunning = true;
		m_replayer.play();
		recRef.startRecording();
	}

	void OnGamePause(DMEvent evt)
	{
		m_replayer.pause();
		recRef.pause();
	}

	void OnGameResume(DMEvent evt)
	{
		m_replayer.play();
		recRef.resumeRecording();
	}

	void Cleanup()
	{
		m_isRunning = false;
		m_replayer.pause();
		recRef.stopRecording();
	}

	void OnGameEnd(DMEvent evt)
	{
	}

	void FixedUpdate()
	{
		snapShot snap = m_replayer.Step(Time.fixedDeltaTime);
		if (snap == null || !m_isRunning)
		{
			return;
		}
		transform.position = snap.position;
		transform.rotation = snap.rotation;
		TakeSnapshotFigures(snap);
		HUDController.GetInstance().OpponentScoreText.Text = m_replayer.Score(snap).ToString("N0");
	}
}

/// <summary>
/// Added to the race by GameController; the AI drives its recorded replay, so no path is followed.
/// </summary>
public class AIPathController : MonoBehaviour
{
}
