using UnityEngine;
using System.Runtime.InteropServices;

/** 
* @brief Providing Interface to the native iOS plugin for analytics and ads
*/
public static class CyteraBridge
{	
	
#if UNITY_IPHONE
	[DllImport("__Internal")]private static extern void _comScoreStart();
	public static void comScoreStart()
	{
		_comScoreStart();	
	}
	[DllImport("__Internal")]private static extern void _moreCyteraButtonPressed();
	public static void moreCyteraButtonPressed()
	{
		_moreCyteraButtonPressed();	
	}

	[DllImport("__Internal")]private static extern void _setMoPubKeywords(int age, bool payer);
	public static void setMoPubKeywords(int age, bool payer)
	{
		_setMoPubKeywords(age, payer);	
	}
	[DllImport("__Internal")]private static extern void _showMoPubMobileBanner();
	public static void showMoPubMobileBanner()
	{
		_showMoPubMobileBanner();
	}
	[DllImport("__Internal")]private static extern void _showMoPubTabletBanner();
	public static void showMoPubTabletBanner()
	{
		_showMoPubTabletBanner();
	}
	[DllImport("__Internal")]private static extern void _showMoPubMobileTileBanner();
	public static void showMoPubMobileTileBanner()
	{
		_showMoPubMobileTileBanner();
	}
	[DllImport("__Internal")]private static extern void _showMoPubTabletTileBanner();
	public static void showMoPubTabletTileBanner()
	{
		_showMoPubTabletTileBanner();
	}
	[DllImport("__Internal")]private static extern void _hideMoPubBanner();
	public static void hideMoPubBanner()
	{
		_hideMoPubBanner();	
	}

	[DllImport("__Internal")]private static extern void _loadPreGameMobileInterstitial();
	public static void loadPreGameMobileInterstitial()
	{
		_loadPreGameMobileInterstitial();
	}

	[DllImport("__Internal")]private static extern void _loadPreGameTabletInterstitial();
	public static void loadPreGameTabletInterstitial()
	{
		_loadPreGameTabletInterstitial();
	}

	[DllImport("__Internal")]private static extern void _loadPostGameMobileInterstitial();
	public static void loadPostGameMobileInterstitial()
	{
		_loadPostGameMobileInterstitial();
	}

	[DllImport("__Internal")]private static extern void _loadPostGameTabletInterstitial();
	public static void loadPostGameTabletInterstitial()
	{
		_loadPostGameTabletInterstitial();
	}

	[DllImport("__Internal")]private static extern void _showLoadedInterstitial();
	public static void showLoadedInterstitial()
	{
		_showLoadedInterstitial();
	}
#endif //UNITY_IPHONE
	
}
