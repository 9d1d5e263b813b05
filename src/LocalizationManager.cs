/*
 * The game's texts by id (alerts and their buttons), read from the text asset "Localization"
 * (src/Resources/Localization.txt, one "ID=text" a line). GetText answers the id itself when the
 * id has no text.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : TSingleton<LocalizationManager>
{
	private Dictionary<string, string> m_vTexts = null;

	protected override void Awake()
	{
		base.Awake();

		if ( this == singleton )
			DontDestroyOnLoad( gameObject );
	}

	public string GetText( string strID )
	{
		if ( m_vTexts == null )
			Load();

		string strText;
		if ( m_vTexts.TryGetValue( strID, out strText ) )
			return strText;

		return strID;
	}

	private void Load()
	{
		m_vTexts = new Dictionary<string, string>();

		TextAsset data = Resources.Load( "Localization" ) as TextAsset;
		if ( data == null )
		{
			Debug.LogWarning( "LocalizationManager: no Localization text asset" );
			return;
		}

		foreach ( string strLine in data.text.Split( '\n' ) )
		{
			int nEq = strLine.IndexOf( '=' );
			if ( nEq > 0 )
				m_vTexts[ strLine.Substring( 0, nEq ).Trim() ] = strLine.Substring( nEq + 1 ).Trim();
		}
	}
}
