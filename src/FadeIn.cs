/*
 * The fade to black of the race's transitions (prefab FADE_IN_960): a screen overlay whose colour
 * goes from clear to black over FADE_TIME game seconds once it starts. Disabled before it starts,
 * it stays black (the black screen over the race's set-up).
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FadeIn : MonoBehaviour
{
	private const float FADE_TIME = 1f;

	private Material m_material;
	private float m_alpha = 1f;

	void Awake()
	{
		m_material = GetComponent<Renderer>().material;
		SetAlpha(1f);
	}

	void Start()
	{
		SetAlpha(0f);
	}

	void Update()
	{
		SetAlpha(Mathf.MoveTowards(m_alpha, 1f, Time.deltaTime / FADE_TIME));
	}

	private void SetAlpha(float alpha)
	{
		m_alpha = alpha;
		m_material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
	}
}
