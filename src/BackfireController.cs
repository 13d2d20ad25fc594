/*
 * Builds a backfire particle emitter at each exhaust point found under a car body and plays them
 * together on demand. The constructor looks up each named exhaust child and instantiates the
 * backfire prefab under it. It turns the emitter 180 degrees about the local Y axis, stops it and
 * keeps its ParticleSystem in the slot for that emitter enum value. A missing child leaves its
 * slot null, and DoBackfire plays only the non-null slots.
 */
using System;
using UnityEngine;
using RRPlugin;

/// <summary>
/// Spawns and plays backfire particle effects at the car's exhaust points.
/// </summary>
public class BackfireController  {

	private enum eBackfireEmitter : int {

        L1,
        L2,
        R1,
        R2,
		qty

	};
	/// <summary>
	/// Indexed by eBackfireEmitter, so the order must match L1, L2, R1, R2 and the count must equal
	/// qty, or the constructor reads past the end or pairs names with the wrong slots.
	/// </summary>
	private static string[] c_arEmitterNames = {
												  "exhaust_L_01"
												, "exhaust_L_02"
												, "exhaust_R_01"
												, "exhaust_R_02"
												};

	private ParticleSystem[]				m_arBackfires		= new ParticleSystem[(int) eBackfireEmitter.qty];

	
	public BackfireController(GameObject carBody) {

		for (int i = 0; i < (int) eBackfireEmitter.qty; ++i )
		{
			GameObject pExhaustPos = GameUtil.FindChildByName(carBody,c_arEmitterNames[i]);
			if (pExhaustPos)
			{
				// instance our backfire prefab:
				GameObject emitter = (GameObject)Resources.Load("Prefabs/InGame/Particles/backfire01_shuriken");
				emitter = UnityEngine.Object.Instantiate(emitter);
				emitter.name = c_arEmitterNames[i] + "_emitter";
				
				// parent it:
				emitter.transform.parent = pExhaustPos.transform;
				emitter.transform.position = pExhaustPos.transform.position;
                
                emitter.transform.localEulerAngles = new Vector3(emitter.transform.localEulerAngles.x,
                                                                     180f,
                                                                     emitter.transform.localEulerAngles.z);
                
				// store it:
				m_arBackfires[i] = emitter.GetComponent<ParticleSystem>();
				m_arBackfires[i].Stop();
			}
			else
			{
				m_arBackfires[i] = null;
			}
		}
	}
	

	public void DoBackfire() {
		for (int i=0; i< (int)eBackfireEmitter.qty; ++i)
		{
			if (m_arBackfires[i] != null)
			{
				m_arBackfires[i].Play();
			}
		}
	}

}
