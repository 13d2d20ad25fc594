/*
 * Temporary: stands for the AI opponent of the tournament (AICar with its replayer, and the AI path
 * controller), which joins the build with the tournament (issue 10). Outside a tournament no AI
 * car is made. Delete this file when the AI's own classes compile.
 */
using UnityEngine;

public class AICar : carBase
{
	public class Replayer
	{
		public bool UseFixedUpdateMultiplier;

		public void ReadReplay()
		{
		}

		public void SkipIdleFrames()
		{
		}

		public void pause()
		{
		}
	}

	public Replayer m_replayer = new Replayer();

	public long GetFinalReplayerTotalScore()
	{
		return 0;
	}
}

public class AIPathController : MonoBehaviour
{
}
