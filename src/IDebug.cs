using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class IDebug {
	[Conditional("DEBUG_MODE")]
	public static void log( string strFormat, params object[] paramList ) {
		Debug.Log( string.Format(strFormat, paramList));
	}
	
	[Conditional("DEBUG_MODE")]
	public static void warn( string strFormat, params object[] paramList ) {
		Debug.LogWarning(string.Format(strFormat, paramList));
	}
	
	[Conditional("DEBUG_MODE")]
	public static void error( string strFormat, params object[] paramList ) {
		Debug.LogError( string.Format(strFormat, paramList));
	}

	
	/// <summary>
	/// Logs a message to the Unity console if the define "DEBUG_MODE" is defined,
	/// and will show a even if the console window does not have the Error Pause flag set.
	/// </summary>
	/// <param name='bCondition'>
	///  Boolean condition representing the expected result.
	/// </param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_MODE")]
	public static void assert( bool bCondition ) {
		assert( bCondition, string.Empty, true);
	}
	
	/// <summary>
	/// Logs a message to the Unity console if the define "DEBUG_MODE" is defined,
	/// and will show a even if the console window does not have the Error Pause flag set.
	/// </summary>
	/// <param name='bCondition'>
	///  Boolean condition representing the expected result.
	/// </param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_MODE")]
	public static void assert( bool bCondition, string strAssetString ) {
		assert( bCondition, strAssetString, true);
	}
	
	/// <summary>
	/// Logs a message to the Unity console if the define "DEBUG_MODE" is defined,
	/// and will show a even if the console window does not have the Error Pause flag set.
	/// and will pause the editor if the condition is not met.
	/// </summary>
	/// <param name='bCondition'>
	///  Boolean condition representing the expected result.
	/// </param>
	/// <param name='bPauseOnFail'>
	///  Boolean representing if the script should pause the editor when the assertion fails.
	/// </param>
	[Conditional("DEBUG_MODE")]
	[Conditional("UNITY_EDITOR")]
	public static void assert( bool bCondition, string strAssetString, bool bPauseOnFail ) {
		if ( !bCondition ) {
			Debug.LogError("assert failed! "+ strAssetString);
			if ( bPauseOnFail ) {
				UnityEngine.Debug.DebugBreak();
			}
		}
	}
}
