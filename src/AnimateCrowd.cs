/*
 * The track's crowds (objects crowd_01, crowd_02, ... up to the first number missing) cheer: each
 * is a board whose texture holds FRAMES pictures of the crowd side by side, and every FRAME_TIME
 * game seconds they all show the next picture.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimateCrowd : MonoBehaviour
{
	public const string CROWD_NAME = "crowd_{0:D2}";
	private const int FRAMES = 2;
	private const float FRAME_TIME = 0.5f;

	private List<Material> m_crowds = new List<Material>();
	private int m_frame;
	private float m_time;

	void Start()
	{
		GameObject crowd;
		for (int i = 1; (crowd = GameObject.Find(string.Format(CROWD_NAME, i))) != null; i++)
		{
			Material material = crowd.GetComponent<Renderer>().material;
			material.SetTextureScale("_MainTex", new Vector2(1f / FRAMES, 1f));
			m_crowds.Add(material);
		}
	}

	void Update()
	{
		m_time += Time.deltaTime;
		if (m_time < FRAME_TIME)
		{
			return;
		}
		m_time = 0f;
		m_frame = (m_frame + 1) % FRAMES;
		foreach (Material material in m_crowds)
		{
			material.SetTextureOffset("_MainTex", new Vector2((float)m_frame / FRAMES, 0f));
		}
	}
}
