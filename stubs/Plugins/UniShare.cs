// Stand-in for the UniShare social plug-in (Facebook/Twitter sign-in and sharing), written for this build: it never signs in; every call answers Failed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniShare
{
	public enum PlatformType { FaceBook, Twitter, FACEBOOK_X }

	public enum ReturnType { Success, Failed }

	public class ResponseResult
	{
		public ReturnType returnType;
		public string commandType;
		public PlatformType platformType;
		public string description;
	}

	// Shared part of Facebook and Twitter: answers are raised in the next Update, as a network reply would be.
	public abstract class UniShareService : MonoBehaviour
	{
		public event Action OnOauthCallBack { add { } remove { } }
		public event Action<ResponseResult> OnCallBack;

		private readonly List<ResponseResult> m_pending = new List<ResponseResult>();

		protected abstract PlatformType Platform { get; }

		protected static T GetInstance<T>(ref T instance) where T : UniShareService
		{
			if (instance == null)
			{
				GameObject go = new GameObject("UniShare." + typeof(T).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
			}
			return instance;
		}

		protected void Fail(string sCommand)
		{
			ResponseResult res = new ResponseResult();
			res.returnType = ReturnType.Failed;
			res.commandType = sCommand;
			res.platformType = Platform;
			res.description = "Not signed in: no " + Platform + " service in this build.";
			m_pending.Add(res);
		}

		public void Authorize() { Fail("authorize"); }

		public void Share(string sText) { Fail("share"); }

		protected void Update()
		{
			if (m_pending.Count == 0)
			{
				return;
			}
			ResponseResult[] results = m_pending.ToArray();
			m_pending.Clear();
			foreach (ResponseResult res in results)
			{
				if (OnCallBack != null) OnCallBack(res);
			}
		}
	}

	public class Facebook : UniShareService
	{
		private static Facebook s_instance;
		public static Facebook instance { get { return GetInstance(ref s_instance); } }

		public readonly string METHOD_ME = "me";

		protected override PlatformType Platform { get { return PlatformType.FaceBook; } }

		public void GetUserInfo() { Fail(METHOD_ME); }
	}

	public class Twitter : UniShareService
	{
		private static Twitter s_instance;
		public static Twitter instance { get { return GetInstance(ref s_instance); } }

		public readonly string VERIFY_CREDENTIALS = "account/verify_credentials.json";

		protected override PlatformType Platform { get { return PlatformType.Twitter; } }

		public void GetUserInfo() { Fail(VERIFY_CREDENTIALS); }
	}
}
