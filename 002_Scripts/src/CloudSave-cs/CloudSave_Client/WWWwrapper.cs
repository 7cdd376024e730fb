using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/**
 * Web request for coroutines: GET, or POST when a form is given. "yield return" it to wait until it is done.
 **/
public class WWWwrapper : CustomYieldInstruction, IDisposable {
	protected UnityWebRequest request;

	public WWWwrapper(string url, WWWForm form) : this(url, form, null) { }

	public WWWwrapper(string url, WWWForm form, Dictionary<string, string> headers) {
		request = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form);
		if (headers != null) {
			foreach (KeyValuePair<string, string> h in headers)
				request.SetRequestHeader(h.Key, h.Value);
		}
		request.SendWebRequest();
	}

	public override bool keepWaiting {
		get { return request != null && !request.isDone; }
	}

	//null when the request succeeded
	public string error {
		get { return request == null || string.IsNullOrEmpty(request.error) ? null : request.error; }
	}

	public string text {
		get { return request == null || request.downloadHandler == null ? "" : request.downloadHandler.text; }
	}

	public void Dispose() {
		if (request != null) {
			request.Dispose();
			request = null;
		}
	}
}
