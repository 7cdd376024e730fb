/*
 * Base for one-shot server requests, each living on its own GameObject. Instantiate creates that
 * object named after the request type, attaches the matching subclass and stores the callback. The
 * caller then runs Run through StartCoroutine, reads GetResult and calls Destroy. Subclasses
 * bracket Run with CallOnStart and CallOnEnd, which set IsRunning and notify the callback, and
 * report progress through InfoMessage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/**
 * this must be extended for client using cloudsaves
 */

public class CloudSave_ServerCoroutine : MonoBehaviour {

	/// <summary>
	/// Receives start, end and info-message notifications; when it is null, every notification is
	/// skipped.
	/// </summary>
	protected CloudSave_CoroutineCallback callback;
	protected bool isRunning = false;

	public enum CoroutineType {
		ChangePassword, LoadGameSave, Login, OpenSSLSession, SendResetPassword, StoreGameSave,
		SetNewsletter, DeleteAccount, RedeemCode
	}

	public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback)
	{
		return CloudSave_ServerCoroutine.Instantiate(type, callback, false);
	}

	/// <summary>
	/// With dontDestroyOnLoad set, the request object survives scene loads and stays until Destroy
	/// is called.
	/// </summary>
	public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback, bool dontDestroyOnLoad)
	{
		GameObject newCoroutineGO = new GameObject(Enum.GetName(typeof(CoroutineType), type));
		
		if (dontDestroyOnLoad)
		{
			GameObject.DontDestroyOnLoad(newCoroutineGO);
		}

		CloudSave_ServerCoroutine newCoroutine = null;
		if (type == CoroutineType.ChangePassword)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_ChangePassword>();
		} 
		else if (type == CoroutineType.LoadGameSave)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_LoadGameSave>();
		}
		else if (type == CoroutineType.Login)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_Login>();
		}
		else if (type == CoroutineType.OpenSSLSession)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_OpenSSLSession>();
		}
		else if (type == CoroutineType.SendResetPassword)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_SendResetPassword>();
		}
		else if (type == CoroutineType.StoreGameSave)
		{
			newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_StoreGameSave>();
		}
        else if (type == CoroutineType.SetNewsletter)
        {
            newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_SetNewsletter>();
        }
        else if (type == CoroutineType.DeleteAccount)
        {
            newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_DeleteAccount>();
        }
        else if (type == CoroutineType.RedeemCode)
        {
            newCoroutine = newCoroutineGO.AddComponent<CloudSave_ServerCoroutine_RedeemCode>();
        }

        // Only a type without a branch above reaches this point; the caller then receives null and
        // no callback is stored.
        if (newCoroutine == null)
        {
            return null;
        }

		newCoroutine.callback = callback;

		return newCoroutine;
	}

	/// <summary>
	/// The default versions only log an error, so each subclass is meant to override these three.
	/// </summary>
	public virtual CoroutineType GetCoroutineType() { Debug.LogError("must be implemented"); return CoroutineType.Login; }
	public virtual IEnumerator Run() { Debug.LogError("must be implemented"); yield break; }
	public virtual bool GetResult() { Debug.LogError("must be implemented"); return false; }

	protected void CallOnStart() { 
		isRunning = true;
		if (callback != null)
		{
			callback.OnStartCoroutine(this);
		}
	}
	
	protected void CallOnEnd()
	{ 
		isRunning = false;
		if (callback != null) 
		{
			callback.OnEndCoroutine(this); 
		}
	}

	protected void InfoMessage(string strMsg, bool warning)
	{
		if (callback != null)
		{
			callback.InfoMessage(strMsg, warning);
		}
	}
	
	protected void InfoMessage(string strMsg1, string strMsg2, bool warning)
	{
		if (callback != null)
		{
			callback.InfoMessage(strMsg1, strMsg2, warning);
		}
	}

	/// <summary>
	/// Both read from CloudSave_GameInterface.instance, which must be set before a request builds
	/// its form.
	/// </summary>
	protected string GetGameID() { return CloudSave_GameInterface.instance.GetGameID(); }
	protected string GetGameVersion() { return CloudSave_GameInterface.instance.GetGameVersion(); }

	/// <summary>
	/// Destroys the whole GameObject made by Instantiate, not only this component.
	/// </summary>
	public void Destroy() {
		GameObject.Destroy(this.gameObject);
	}

	public bool IsRunning() {
		return isRunning;
	}
}
