/*
 * Static bridge from C# to native iOS in-app purchase functions. Every public method first checks
 * that the game is running as an iPhone player. On any other platform it does nothing or returns a
 * fixed fallback: false, an empty string, or -1. The product getters take no identifier, so they
 * return whatever the native side holds from an earlier request. Text values come back from native
 * code as an address passed as an int.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class InAppPurchase : MonoBehaviour   
{
	/// <summary>
	/// "__Internal" binds each of these declarations to a function statically linked into the iOS
	/// player, not to a separate library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern bool iapIsAvailable();
	[DllImport("__Internal")]
	private static extern void iapInit();
	[DllImport("__Internal")]
	private static extern void iapSetGameObjectName( string name );
	[DllImport("__Internal")]
	private static extern void iapDestroy();
	[DllImport("__Internal")]
	private static extern void iapRequestProductInformation( string productIdentifier );
	[DllImport("__Internal")]
	private static extern int iapGetProductTitle();
	[DllImport("__Internal")]
	private static extern int iapGetProductDescription();
	[DllImport("__Internal")]
	private static extern float iapGetProductPrice();
	[DllImport("__Internal")]
	private static extern int iapGetProductPriceFormated();
	[DllImport("__Internal")]
	private static extern void iapBuy( string productIdentifier );
	[DllImport("__Internal")]
	private static extern int iapGetTransactionResult();
	[DllImport("__Internal")]
	private static extern void iapRestoreCompletedTransactions();
	
	public static bool IsAvailable()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return false;
		return iapIsAvailable();
	}
	
	public static void Init()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapInit();
	}
	
	public static void SetGameObjectName( string name )
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapSetGameObjectName( name );
	}
	
	public static void Destroy()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapDestroy();
	}
	
	public static void RequestProductInformation( string productIdentifier )
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapRequestProductInformation( productIdentifier );
	}
	
	public static string GetProductTitle()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return string.Empty;
		// The native call returns an address as an int. It is wrapped in an IntPtr, and the bytes
		// up to the first zero are read as an ANSI string; the two getters below work the same
		// way.
		return Marshal.PtrToStringAnsi( new IntPtr( iapGetProductTitle() ) );
	}
	
	public static string GetProductDescription()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return string.Empty;
		return Marshal.PtrToStringAnsi( new IntPtr( iapGetProductDescription() ) );
	}
	
	public static float GetProductPrice()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return -1.0f;
		return iapGetProductPrice();
	}
	
	public static string GetProductPriceFormated()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return string.Empty;
		return Marshal.PtrToStringAnsi( new IntPtr( iapGetProductPriceFormated() ) );
	}
	
	public static void Buy( string productIdentifier )
	{
		// This logs on every platform, because it comes before the platform check, so calls also
		// show up when running outside iOS.
		Debug.Log ("InAppPurchaseBinding.Buy");
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapBuy( productIdentifier );
	}
	
	public static int GetTransactionResult()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer )
			return -1;
		return iapGetTransactionResult();
	}
	
	public static void RestoreCompletedTransactions()
	{
		if( Application.platform != RuntimePlatform.IPhonePlayer ) return;
		iapRestoreCompletedTransactions();
	}
}
