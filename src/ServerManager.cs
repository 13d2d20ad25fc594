/*
 * Talks to the studio's web server over WWW: posts a record to an address of KEYS with the
 * service's key and password, and hands the answer, with the time it took, to the caller's
 * callback (when there is one). It lives for the whole run, made on first use.
 */
using System;
using System.Collections;
using UnityEngine;

public struct sServerResponse
{
	public int m_jobId;
	public float m_responseTime;
	public WWW m_requestedWWW;
}

/// <summary>
/// A request on its way: its number, and the callback it hands the answer to until removed.
/// </summary>
public class ServerJob
{
	private static int s_lastJobId;

	public int JobId { get; private set; }
	public Action<sServerResponse> CallBack { get; private set; }

	public ServerJob(Action<sServerResponse> callback)
	{
		JobId = ++s_lastJobId;
		CallBack = callback;
	}

	public void RemoveCallBack()
	{
		CallBack = null;
	}
}

public class ServerManager : MonoBehaviour
{
	private static ServerManager s_instance;

	public static ServerManager INSTANCE
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("ServerManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<ServerManager>();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Sends the e-mail record (uuid#email#facebook e-mail#hash#date) to the e-mail list.
	/// </summary>
	public void UpdateEmail(string content, Action<sServerResponse> callback, string url, string key, string pwd)
	{
		StartCoroutine(Post(content, new ServerJob(callback), url, key, pwd));
	}

	/// <summary>
	/// Sends a score (SCORE.FormattedPostData...) or asks for a board (SCORE.FormattedGetData...).
	/// </summary>
	public ServerJob UpdateLeaderBoard(string content, Action<sServerResponse> callback, string url, string key, string pwd)
	{
		ServerJob job = new ServerJob(callback);
		StartCoroutine(Post(content, job, url, key, pwd));
		return job;
	}

	private IEnumerator Post(string content, ServerJob job, string url, string key, string pwd)
	{
		WWWForm form = new WWWForm();
		form.AddField("key", key);
		form.AddField("pwd", pwd);
		form.AddField("data", content);

		float startTime = Time.realtimeSinceStartup;
		WWW www = new WWW(url, form);
		yield return www;

		if (job.CallBack != null)
		{
			sServerResponse response = new sServerResponse();
			response.m_jobId = job.JobId;
			response.m_responseTime = Time.realtimeSinceStartup - startTime;
			response.m_requestedWWW = www;
			job.CallBack(response);
		}
	}
}
