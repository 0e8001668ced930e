// Stand-in for the publisher's PSDK: no ad or cross-promo location is ever ready, the consent
// service wants the privacy option, the audience logs the birth year given, analytics events are
// log lines; no SDK event is ever raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public interface IPsdkLocationManagerService
	{
		bool IsLocationReady(string location);
		void ReportLocation(string location);
		void Show(string location);
	}

	class PsdkLocationManagerService : IPsdkLocationManagerService
	{
		public bool IsLocationReady(string location) { return false; }
		public void ReportLocation(string location) { Debug.Log("psdk location " + location); }
		public void Show(string location) { }
	}

	public interface IPsdkConsent
	{
		bool ShouldShowPrivacyPolicyOption();
		void ShowPrivacySettings();
	}

	class PsdkConsent : IPsdkConsent
	{
		public bool ShouldShowPrivacyPolicyOption() { return true; }
		public void ShowPrivacySettings() { Debug.Log("psdk privacy settings"); }
	}

	public interface IPsdkAudience { void SetBirthYear(int year); }

	class PsdkAudience : IPsdkAudience
	{
		public void SetBirthYear(int year) { Debug.Log("psdk birth year " + year); }
	}

	public interface IPsdkAnalytics { void LogEvent(long targets, string name, IDictionary<string, object> parameters, bool timed); }

	class PsdkAnalytics : IPsdkAnalytics
	{
		public void LogEvent(long targets, string name, IDictionary<string, object> parameters, bool timed) { Debug.Log("analytics " + name); }
	}

	public class PSDKMgr
	{
		public static readonly PSDKMgr Instance = new PSDKMgr();
		readonly IPsdkLocationManagerService location = new PsdkLocationManagerService();
		readonly IPsdkConsent consent = new PsdkConsent();
		readonly IPsdkAudience audience = new PsdkAudience();
		readonly IPsdkAnalytics analytics = new PsdkAnalytics();
		public IPsdkLocationManagerService GetLocationManagerService() { return location; }
		public IPsdkConsent GetConsentService() { return consent; }
		public IPsdkAudience GetAudience() { return audience; }
		public IPsdkAnalytics GetAnalyticsService() { return analytics; }
	}

	public class PsdkSingleton<T> where T : new()
	{
		public static readonly T Instance = new T();
	}

	public class PsdkEventSystem
	{
		public event Action<string, long> onLocationLoadedEvent;
		public event Action<string, string> onLocationFailedEvent;
		public event Action onPsdkReady;
	}
}
